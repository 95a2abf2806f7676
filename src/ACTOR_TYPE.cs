/*
 * Tells whether an actor is shown as a model or as video, with MODEL as 0 and VIDEO as 1.
 */
using UnityEngine;

public enum ACTOR_TYPE{
	MODEL,
	VIDEO
}
