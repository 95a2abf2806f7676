using UnityEngine;

public class ResetTweenAlpha : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Restarts the fade from its first value on every enable; needs a TweenAlpha on this object.
    /// </summary>
    void OnEnable() {
        transform.GetComponent<TweenAlpha>().ResetToBeginning();
        transform.GetComponent<TweenAlpha>().enabled = true;
    }
}
