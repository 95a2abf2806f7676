/*
 * Forwards NGUI press and drag events received by this button to the assigned
 * Round_UI_Controller's circle-menu handlers.
 */
using UnityEngine;

public class Bn_Rotate_Controller:MonoBehaviour {

	public Round_UI_Controller Round_Controller;
	public void OnPress(bool state){
		Round_Controller.CircleMenuPress(state);
	}
	
	public void OnDrag(Vector2 delta){
		Debug.Log("drag delta ================"+delta);
		Round_Controller.CircleMenuDrag(delta);
	}	
}
