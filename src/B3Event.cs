/*
 * Turns the station about its y axis to follow the AR camera. The first Update with x equal to 0
 * stores the y component of the camera's local rotation quaternion. While Check.ok holds, each
 * frame rotates the station by the change in that component times 360. For example, y moving from
 * 0.10 to 0.12 rotates it 7.2 degrees.
 */
using UnityEngine;

public class B3Event : MonoBehaviour {
	private GameObject station,shenzhou;
	private GameObject arCamera;
	private float x,y,z; //相机的方位
	private int xx;
	// Use this for initialization
	void Start () {
		station = ARStage.MainActor.MainModel.transform.FindChild ("tiangong1hao002").gameObject;
		shenzhou = ARStage.MainActor.MainModel.transform.FindChild ("shenzhou").gameObject;
		arCamera = GameObject.FindGameObjectWithTag("arcamera");
		shenzhou.animation.Play ();
	}
	
	// Update is called once per frame
	void Update () {
		if(x==0){
			x = arCamera.transform.localPosition.x;
			z = arCamera.transform.localPosition.z;
			y = arCamera.transform.localRotation.y;
		}
		if (Check.ok) {
			station.transform.Rotate (0, (arCamera.transform.localRotation.y - y) * 360, 0);
			y=arCamera.transform.localRotation.y;
			x=arCamera.transform.localPosition.x;
			z=arCamera.transform.localPosition.z;
		}
	}
	public static void reset(){
		Check.ok = true;
	}
	
}
