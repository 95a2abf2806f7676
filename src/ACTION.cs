/*
 * Gives actions fixed integer codes from 0 to 17, from STANDBY through FIRE.
 */
using UnityEngine;

//动物的动作
public enum ACTION
{
	STANDBY = 0,
	STAND = 1,
	WALK = 2,
	RUN = 3,
	CATCH = 4,
	SEAT = 5,
	LIE = 6,
	JUMP = 7,
	EAT = 8,
	SOUND = 9,
	SMILE = 10,
	CRY = 11,
	DIE = 12,
	ROLL = 13,
	FEAR = 14,
	FIGHT = 15,
	DEFENSE = 16,
	FIRE = 17

}
