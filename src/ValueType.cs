/*
 * Gives fixed codes from 0 to 4 to the kinds of value a property can hold.
 */
using UnityEngine;
//属性的值类型
public enum ValueType
{
	FLOAT = 0,
	STRING = 1,
	GAMEOBJECT = 2,
	AUDIOCLIP = 3,
	BOOL=4
}
