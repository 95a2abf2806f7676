/*
 * Scene sections, with NULL at 0 so that ONE through FIVE equal their numeric values.
 */
using UnityEngine;

public enum PartOfScene
{
    NULL,
    ONE,
    TWO,
    THREE,
    FOUR,
    FIVE
}
