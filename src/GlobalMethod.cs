/*
 * Declares GlobalMethod, an empty class with no members.
 */
using UnityEngine;
using LitJson;

public class GlobalMethod
{
}
