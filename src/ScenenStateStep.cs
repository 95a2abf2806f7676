/*
 * Steps A1 to A5, which take the values 0 to 4 in declaration order.
 */
using UnityEngine;

public enum ScenenStateStep
{
	A1,
	A2,
	A3,
	A4,
	A5
}
