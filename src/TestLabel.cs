/*
 * Fills the attached UILabel with four fixed lines of repeated digits when the object starts;
 * Update does nothing.
 */
using UnityEngine;

public class TestLabel : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
        string text = "1111111111111111111111\n222222222222222222222222222\n3333333333333333\n44444444444444";
		
		GetComponent<UILabel>().text = text;
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
