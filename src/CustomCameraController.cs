/*
 * Process-wide static state shared between screens: the app version, the registered user name,
 * which AR book is selected, several return flags, and the version-check result for each companion
 * app.
 */
using UnityEngine;

public class CustomCameraController : MonoBehaviour
{
	public GameObject ARCamera;

	private ARStage arStage;

	private void SetARStage()
	{
		if(arStage == null)
		{
			arStage = ARCamera.GetComponent<ARStage>();
		}
	}

	
	void Start()
	{
		SetARStage();
	}

	void Update()
	{
		SetARStage();
	}
	
	private void OnTap(TapGesture gesture)
	{
		arStage.OnTap(gesture);
	}
}
