/*
 * Forwards clicks on eight NGUI buttons to the matching StaticEventHJ raise methods, in index
 * order: ready, launch, steps one to five, and return.
 */
using UnityEngine;

public class HJButtomEvent : MonoBehaviour {
	
	/// <summary>
	/// Defaults to an empty array, so at least eight entries must be set in the Inspector.
	/// Otherwise Start throws at the first missing index.
	/// </summary>
	public GameObject[] HJBtn=new GameObject[0];

	// Use this for initialization
	void Start () {
		UIEventListener.Get(HJBtn[0]).onClick=ReadyBtn;
		UIEventListener.Get(HJBtn[1]).onClick=LaunchBtn;
		UIEventListener.Get(HJBtn[2]).onClick=OneStepBtn;
		UIEventListener.Get(HJBtn[3]).onClick=TwoStepBtn;
		UIEventListener.Get(HJBtn[4]).onClick=ThreeStepBtn;
		UIEventListener.Get(HJBtn[5]).onClick=FourStepBtn;
		UIEventListener.Get(HJBtn[6]).onClick=FiveStepBtn;
		UIEventListener.Get(HJBtn[7]).onClick=ReturnBtn;

	}

	//准备按键
	void ReadyBtn(GameObject bn)
	{
		StaticEventHJ.HJReady ();
				
	}

	//发射按键
	void LaunchBtn(GameObject bn)
	{
		StaticEventHJ.HJLaunch ();

	}
	//第一步
	void OneStepBtn(GameObject bn)
	{
		StaticEventHJ.OneStep();
	}

	//第二步
		void TwoStepBtn(GameObject bn)
	{
	StaticEventHJ.TwoStep ();
	}

	//第三步
		void ThreeStepBtn(GameObject bn)
		{
		StaticEventHJ.ThreeStep ();
		}

	//第四步
		void FourStepBtn(GameObject bn)
	{
		StaticEventHJ.FourStep ();
		}

	//第五步
		void FiveStepBtn(GameObject bn)
	{
			StaticEventHJ.FiveStep ();
		}

	//返回
		void ReturnBtn(GameObject bn)
	{
			StaticEventHJ.Return ();
		}



	// Update is called once per frame
	void Update () {
	
	}
}
