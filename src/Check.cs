/*
 * Tracks contact with colliders named one, two, three and four: entering a collision sets that
 * name's flag and leaving it clears the flag. When all four touch at once, Update clears the
 * static ok flag and, if a sound is assigned, plays it through ButtonEvent.PlaySound and resets
 * the flags.
 */
using UnityEngine;

public class Check : MonoBehaviour {
	
	public bool one;
	private bool two;
	private bool three;
	private bool four;

	public AudioClip sound;

	/// <summary>
	/// Starts true in Start and stays false once all four have touched; nothing here sets it back.
	/// </summary>
	public static bool ok;

	void Start () {
		one = false;
		two = false;
		three = false;
		four = false;
		ok = true;
	}

	void Update () {
		if (one && two && three && four) {
				ok = false;
					if(sound!=null){
						ButtonEvent.PlaySound(sound, 1, 1f, false);
						one=false;
						two=false;
						three=false;
						four=false;
						}
					Debug.Log("good is ok-----");
				
			
		}
	}

	void OnCollisionEnter (Collision other) {
		if(other.gameObject.name == "one")
		{
			one = true;
		}

		if(other.gameObject.name == "two")
		{
			two = true;
		}

		if(other.gameObject.name == "three")
		{
			three = true;
		}

		if(other.gameObject.name == "four")
		{
			four = true;
		}
		Debug.Log("jjjjj" + other.gameObject.name);
	}

		void OnCollisionExit (Collision other) {
		if(other.gameObject.name == "one")
		{
			one = false;
		}
		
		if(other.gameObject.name == "two")
		{
			two = false;
		}
		
		if(other.gameObject.name == "three")
		{
			three = false;
		}
		
		if(other.gameObject.name == "four")
		{
			four = false;
		}
		
		Debug.Log("=+++" + other.gameObject.name);
	}
}
