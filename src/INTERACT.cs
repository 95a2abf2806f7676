/*
 * Interaction modes with explicit codes from 0 to 4, in declaration order.
 */
using UnityEngine;

public enum INTERACT
{
	STRING=0,//绳子
	AND=1,//和玩家互操作
	ALONE=2,//被操作的对象
	RADOM=3,//随机
	OTHER=4//其它物体跟这个物体的交互
}
