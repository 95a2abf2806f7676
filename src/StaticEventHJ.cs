/*
 * Holds static events for the ready, launch, five step and return actions. Each is raised by a
 * static method that does nothing when no handler is subscribed. Because the events are static,
 * subscribers stay attached across instances and scenes until they unsubscribe.
 */
using UnityEngine;

public class StaticEventHJ : MonoBehaviour {

	//准备按键
	public static event HJReadyHandler hjreadyHandler;
	//发射按键
	public static event HJLaunchHandler hjlaunchHandler;
	//第一步
	public static event HJB2OneStepHandler b2OneStep;
	//第二步
	public static event HJB2TwoStepHandler b2TwoStep;
	//第三步
	public static event HJB2ThreeStepHandler b2ThreeStep;
	//第四步
	public static event HJB2FourStepHandler b2FourStep;
	//第五步
	public static event HJB2FiveStepHandler b2FiveStep;
	//返回
	public static event HJB4ReturnHandler b4Return;



	public static void HJReady()
	{
				if (hjreadyHandler != null)
						hjreadyHandler ();
		
	}

	public static void HJLaunch()
	{
				if (hjlaunchHandler != null)
						hjlaunchHandler ();
	}

	/// <summary>
	/// Handlers run synchronously, in subscription order, on the calling thread.
	/// </summary>
	public static void OneStep()
	{
		if (b2OneStep != null)
			b2OneStep ();
		
	}

	public static void TwoStep()
	{
		if(b2TwoStep!=null)
			b2TwoStep();

	}

	public static void ThreeStep()
	{
		if(b2ThreeStep!=null)
			b2ThreeStep();
	}

	public static void FourStep()
	{
		if(b2FourStep!=null)
			b2FourStep();
	}

	public static void FiveStep()
	{
		if(b2FiveStep!=null)
			b2FiveStep();
	}

	public static void Return()
	{
		if(b4Return!=null)
			b4Return();
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
