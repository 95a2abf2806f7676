using UnityEngine;
using System.Collections;

public class B1Event : MonoBehaviour {
	/// <summary>
	/// Static, so it is shared by every B1Event. Update does nothing while it is false.
	/// </summary>
	public static bool isStart = true;
	private GameObject hj; //沃卡火箭
	private GameObject fashejia; //风力台
	private AudioClip sound;//发射音乐
	private AudioClip djq;//大计时器音乐
	private AudioClip xjq;//小计时器音乐
	private bool fs=false; //判断是否发射
	private bool zhunbei=false; //判断发射架准备完成
	private AudioSource asc;
	private ParticleSystem ps;
	private GameObject baozha;
	private ParticleEmitter pe; //发射架上的喷烟粒子
	public static bool isRest;
	// Use this for initialization
	private int bz=0;
	private int lunch;
	private int reset;
	private float updis;
	private float fstime;
	private float timeNow;
	private float lastInterval;
	private int zbing;
	private float ct;
	private float pt;
	private int ctt;
	void Start () {
		bz=0;
		hj = B1Find ("b1(clone)",this.gameObject.transform).FindChild("huojian").gameObject;
		fashejia = B1Find ("b1(clone)",this.gameObject.transform).FindChild("fashetai").gameObject;
		ps =  hj.transform.FindChild ("hjpar").GetComponent<ParticleSystem>();
		pe = fashejia.transform.FindChild("SmokeParticle").GetComponent<ParticleEmitter>();
		// The clips load asynchronously, so Launch or the countdown may run before a clip has
		// arrived.
		if (sound==null) {
			string pre=Global.ModelPrePath + ARStage.MainActor.path;
			StartCoroutine(loadB1Sound(pre+"fs.mp3",1));
			StartCoroutine(loadB1Sound(pre+"dajiqi.mp3",2));
			StartCoroutine(loadB1Sound(pre+"xiaojiqi.mp3",3));
		}
		// Subscribed here and removed in OnDestroy, so a destroyed scene is never called through
		// the static events.
		StaticEventHJ.hjreadHandler += Ready;
		StaticEventHJ.hjlaunchHandler +=Launch;
		ps.Stop ();
		lastInterval = Time.realtimeSinceStartup;
		fs = false;
		zhunbei = false;
	}
	void OnDestroy(){
		StaticEventHJ.hjreadHandler -= Ready;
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

	IEnumerator loadB1Sound(string path,int i){
		WWW www=new WWW(path);
		yield return www;
		switch(i){
		case 1:
			sound=www.audioClip;
			break;
		case 2:
			djq=www.audioClip;
			break;
		case 3:
			xjq=www.audioClip;
			break;
		}
	}

	public void Launch() { //发射
		if (bz==2) {
			asc=(AudioSource)ButtonEvent.PlaySound(sound,1,1,false);
			pe.emit=true;
			fs = true;
		}
	}

	public void Ready() { //准备齐全
		if(fashejia==null){
			Debug.Log("fashejia is null --------------------->>>>>>>>>>>>>>>>>>"+bz);
		}else{
			Debug.Log("fashejia is not null *****************************");
		}
		if (bz==0) {
			fashejia.animation.Play("t1");
			bz=1;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (isStart) {
			if(bz==1){
				if(fashejia.animation.IsPlaying("t1")){
					ct=fashejia.animation["t1"].time;
					// ctt rises by one for every 2 seconds of "t1" animation time. An even value
					// plays a tick and is bumped to odd in the same frame. Example: at 0 s the big
					// timer ticks and ctt becomes 1; at 2 s it becomes 2 and ticks again.
					if(ct-pt>=2){
						ctt=ctt+1;
						pt=ct;
					}
					zbing++;
				}else if(zbing>0){
					bz=2;
					zhunbei=true;
				}
				if(ctt==0||ctt==2||ctt==4||ctt==6){
					ButtonEvent.PlaySound(djq,1,1f,false);
					ctt++;
				}
				// Ticks for values 8 to 14 use the small-timer clip instead.
				if(ctt==8||ctt==10||ctt==12||ctt==14){
					ButtonEvent.PlaySound(xjq,1,1f,false);
					ctt++;
				}
			}
			if (fs) {
				// On the first launch frame, the start time is recorded and the exhaust is
				// started.
				if (lunch == 0) {
					ps.Play ();
					fstime = Time.realtimeSinceStartup;
					lastInterval = fstime;
				}
				lunch++;
				timeNow = Time.realtimeSinceStartup;			
				// The rocket rises only after a 1.5 s delay and only while the launch sound plays,
				// at 90 units per second. Example: a 0.02 s frame moves it 1.8 units.
				if ((timeNow - fstime) > 1.5&&asc.isPlaying) {
					float dis = (timeNow - lastInterval) * 90;
					hj.transform.Translate (0, dis, 0);
					updis = updis + dis;
				} else if((timeNow - fstime) > 1.5) {
					fstime = timeNow;
					fs = false;
					lunch = -1;
				}
			}
			// One second after the sound ends, the rocket is moved back down by the total distance
			// it rose, and all launch state returns to idle.
			if (lunch == -1) {
				timeNow = Time.realtimeSinceStartup;
				if ((timeNow - fstime) > 1) {
					fs = false;
					ps.Stop ();
					hj.transform.Translate (0, -updis, 0);
					updis = 0;
					lunch = 0;
					zhunbei=false;
					pe.emit=false;
					bz=0;
					zbing=0;
					ct=0;
					pt=0;
					ctt=0;
				}
			}		
			lastInterval = timeNow;
		}
	}
	
	public void resets(){
		fashejia.animation.Stop("t1");
		bz=0;
		ps.Stop ();
		fs = false;
		zhunbei = false;
		reset = 0;
		hj.transform.Translate (0, -updis, 0);
		updis = 0;
		lunch = 0;
		pe.emit = false;
		zbing=0;
		ct=0;
		pt=0;
		ctt=0;
		Debug.Log ("----------------");
	}
}
