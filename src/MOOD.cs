/*
 * Gives moods fixed codes from 0 (NORMAL) to 6 (EAT).
 */
using UnityEngine;


//动物的心情
public enum MOOD
{
	NORMAL=0,//一般
	EXCITING=1,//激动
	ANGRY=2,//生气
	SAD=3,//悲伤
	HAPPY=4,//高兴
	FEAR=5,//害怕
	EAT=6//食欲
}
