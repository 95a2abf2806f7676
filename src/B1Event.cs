/*
 * Drives a rocket launch sequence. Start finds the rocket and launch pad under the "b1(clone)"
 * subtree, downloads three clips and subscribes Ready and Launch to static StaticEventHJ events.
 * Ready plays the pad's "t1" animation and moves stage from 0 to 1. While "t1" runs, Update counts
 * timer ticks, and it sets stage 2 when the animation ends. Launch is accepted only in stage 2.
 * Update then raises the rocket while the launch clip plays, and one second later moves it back
 * and clears all state to stage 0.
 */
using UnityEngine;
using System.Collections;

public class B1Event : MonoBehaviour {
	/// <summary>
	/// Static, so every instance shares it; false freezes Update but not Ready or Launch.
	/// </summary>
	public static bool isStart = true;
	private GameObject rocket; //沃卡火箭
	private GameObject launchPad; //风力台
	private AudioClip launchSound;//发射音乐
	private AudioClip bigTimerSound;//大计时器音乐
	private AudioClip smallTimerSound;//小计时器音乐
	private bool isLaunching=false; //判断是否发射
	private bool isReady=false; //判断发射架准备完成
	private AudioSource launchAudio;
	private ParticleSystem ps;
	private GameObject explosion;
	private ParticleEmitter pe; //发射架上的喷烟粒子
	public static bool isRest;
	// Use this for initialization
	private int stage=0;
	private int launchFrame;
	private int reset;
	private float risenDistance;
	private float launchTime;
	private float timeNow;
	private float lastInterval;
	private int readyingFrames;
	private float countdownTime;
	private float lastTickTime;
	private int tickCount;
	void Start () {
		stage=0;
		rocket = B1Find ("b1(clone)",this.gameObject.transform).FindChild("huojian").gameObject;
		launchPad = B1Find ("b1(clone)",this.gameObject.transform).FindChild("fashetai").gameObject;
		ps =  rocket.transform.FindChild ("hjpar").GetComponent<ParticleSystem>();
		pe = launchPad.transform.FindChild("SmokeParticle").GetComponent<ParticleEmitter>();
		// Clips are fetched asynchronously, so each field stays null until its coroutine finishes.
		if (launchSound==null) {
			string pre=Global.ModelPrePath + ARStage.MainActor.path;
			StartCoroutine(loadB1Sound(pre+"fs.mp3",1));
			StartCoroutine(loadB1Sound(pre+"dajiqi.mp3",2));
			StartCoroutine(loadB1Sound(pre+"xiaojiqi.mp3",3));
		}
		StaticEventHJ.hjreadyHandler += Ready;
		StaticEventHJ.hjlaunchHandler +=Launch;
		ps.Stop ();
		lastInterval = Time.realtimeSinceStartup;
		isLaunching = false;
		isReady = false;
	}
	void OnDestroy(){
		StaticEventHJ.hjreadyHandler -= Ready;
		StaticEventHJ.hjlaunchHandler -=Launch;
	}

	/// <summary>
	/// Depth-first name search. With no match it returns this.transform.
	/// </summary>
	private Transform B1Find(string name,Transform trans){
		foreach(Transform t in trans){
			if(t.name==name){
				return t.transform;
			}else if(t.childCount>0){
				Transform found=B1Find(name,t);
				if(found!=this.transform){
					return found;
				}
			}
		}
		return this.transform;
	}

	/// <summary>
	/// The integer picks which field receives the downloaded clip: 1 launch, 2 big timer, 3 small
	/// timer; other values are dropped.
	/// </summary>
	IEnumerator loadB1Sound(string path,int i){
		WWW www=new WWW(path);
		yield return www;
		switch(i){
		case 1:
			launchSound=www.audioClip;
			break;
		case 2:
			bigTimerSound=www.audioClip;
			break;
		case 3:
			smallTimerSound=www.audioClip;
			break;
		}
	}

	public void Launch() { //发射
		// Ignored unless the countdown has finished, so a launch cannot start before or during
		// "t1".
		if (stage==2) {
			launchAudio=ButtonEvent.PlaySound(launchSound,1,1,false);
			pe.emit=true;
			isLaunching = true;
		}
	}

	public void Ready() { //准备齐全
		if(launchPad==null){
			Debug.Log("launchPad is null --------------------->>>>>>>>>>>>>>>>>>"+stage);
		}else{
			Debug.Log("launchPad is not null *****************************");
		}
		if (stage==0) {
			launchPad.animation.Play("t1");
			stage=1;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (isStart) {
			if(stage==1){
				if(launchPad.animation.IsPlaying("t1")){
					countdownTime=launchPad.animation["t1"].time;
					// tickCount rises by one for every 2 seconds of "t1" animation time. An even value
					// plays a tick and is bumped to odd in the same frame. Example: at 0 s the big
					// timer ticks and tickCount becomes 1; at 2 s it becomes 2 and ticks again.
					if(countdownTime-lastTickTime>=2){
						tickCount=tickCount+1;
						lastTickTime=countdownTime;
					}
					readyingFrames++;
				}else if(readyingFrames>0){
					stage=2;
					isReady=true;
				}
				// The big timer sounds at counts 0, 2, 4 and 6 and the small timer at 8 to 14.
				// From 15 on nothing plays, so at most eight ticks sound per countdown.
				if(tickCount==0||tickCount==2||tickCount==4||tickCount==6){
					ButtonEvent.PlaySound(bigTimerSound,1,1f,false);
					tickCount++;
				}
				if(tickCount==8||tickCount==10||tickCount==12||tickCount==14){
					ButtonEvent.PlaySound(smallTimerSound,1,1f,false);
					tickCount++;
				}
			}
			if (isLaunching) {
				if (launchFrame == 0) {
					ps.Play ();
					launchTime = Time.realtimeSinceStartup;
					lastInterval = launchTime;
				}
				launchFrame++;
				timeNow = Time.realtimeSinceStartup;			
				// The rise starts 1.5 s after the first launching frame and lasts while the launch
				// clip plays. Speed is 90 units per second of real time, so a 0.02 s frame moves
				// the rocket 1.8 units.
				if ((timeNow - launchTime) > 1.5&&launchAudio.isPlaying) {
					float dis = (timeNow - lastInterval) * 90;
					rocket.transform.Translate (0, dis, 0);
					risenDistance = risenDistance + dis;
				} else if((timeNow - launchTime) > 1.5) {
					launchTime = timeNow;
					isLaunching = false;
					launchFrame = -1;
				}
			}
			if (launchFrame == -1) {
				timeNow = Time.realtimeSinceStartup;
				if ((timeNow - launchTime) > 1) {
					isLaunching = false;
					ps.Stop ();
					rocket.transform.Translate (0, -risenDistance, 0);
					risenDistance = 0;
					launchFrame = 0;
					isReady=false;
					pe.emit=false;
					stage=0;
					readyingFrames=0;
					countdownTime=0;
					lastTickTime=0;
					tickCount=0;
				}
			}		
			// Keeps the last time reading so the next frame's rise covers only the time since this
			// frame.
			lastInterval = timeNow;
		}
	}
	
	/// <summary>
	/// Clears the same state as the end of a launch, but at once, and also stops "t1" so an
	/// unfinished countdown is dropped.
	/// </summary>
	public void resets(){
		launchPad.animation.Stop("t1");
		stage=0;
		ps.Stop ();
		isLaunching = false;
		isReady = false;
		reset = 0;
		rocket.transform.Translate (0, -risenDistance, 0);
		risenDistance = 0;
		launchFrame = 0;
		pe.emit = false;
		readyingFrames=0;
		countdownTime=0;
		lastTickTime=0;
		tickCount=0;
		Debug.Log ("----------------");
	}
}
