using UnityEngine;
using System.Collections;

public class DestroyParticle : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The object destroys itself 4 seconds after it starts, whatever it holds.
		StartCoroutine (WaitDestroyObject ());
	}
	
	IEnumerator WaitDestroyObject()
	{
		yield return new WaitForSeconds(4);
		Destroy (gameObject);
	}
	// Update is called once per frame
	void Update () {
	
	}
}
