using UnityEngine;

public class B3Event : MonoBehaviour {
	private GameObject tg,sz;
	private GameObject c;
	private float x,y,z; //相机的方位
	private int xx;
	// Use this for initialization
	void Start () {
		tg = ARStage.MainActor.MainModel.transform.FindChild ("tiangong1hao002").gameObject;
		sz = ARStage.MainActor.MainModel.transform.FindChild ("shenzhou").gameObject;
		c = GameObject.FindGameObjectWithTag("arcamera");
		sz.animation.Play ();
	}
	
	// Update is called once per frame
	void Update () {
		// The camera pose is taken on the first frame that x reads 0. Later frames go by the y
		// change only.
		if(x==0){
			x = c.transform.localPosition.x;
			z = c.transform.localPosition.z;
			y = c.transform.localRotation.y;
		}
		if (Check.ok) {
			// The station turns by 360 times the change in the camera rotation's y component, a
			// quaternion value, not an angle.
			tg.transform.Rotate (0, (c.transform.localRotation.y - y) * 360, 0);
			y=c.transform.localRotation.y;
			x=c.transform.localPosition.x;
			z=c.transform.localPosition.z;
		}
	}
	public static void reset(){
		Check.ok = true;
	}
	
}
