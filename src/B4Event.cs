/*
 * Animates a capsule's return descent. Start finds the capsule parts, saves their local positions,
 * downloads four clips and subscribes the static Return to StaticEventHJ.b4Return. Return sets a
 * static flag; Update then lowers the capsule each frame and fires sounds, particles and the robot
 * arm animation at fixed heights. Setting the static resets flag makes the next Update call Reset,
 * which restores positions and clears all flags.
 */
using UnityEngine;
using System.Collections;

public class B4Event : MonoBehaviour {
	public static bool resets=false;
	private GameObject shieldCabin; //防护舱
	private GameObject robotArm;//机械手
	private GameObject capsule; //神舟
	private Vector3 p1;
	private Vector3 p2;
	private Vector3 p3;
	private float descentPosition=-0.4f;
	private float addSpeed;
	public ParticleSystem pen;
	public ParticleSystem pen2;
	public ParticleSystem huo;
	private AudioClip d1,d2,d3,d4;
	/// <summary>
	/// One-shot flags: each milestone below clears its flag after firing, and only Reset sets them
	/// again.
	/// </summary>
	private bool t1=true,t2=true,t3=true,t4=true,t5 = true;
	private float time=0,time2=0;
	private static bool isReturning = false;
	// Use this for initialization
	void Start () {	
		capsule = ARStage.MainActor.MainModel.transform.FindChild ("shenzhouchai3").gameObject;
		shieldCabin = B4Find("polySurface5",capsule.transform).FindChild("polySurface12").gameObject;
		robotArm = capsule.transform.FindChild("pSphere1").gameObject;
		pen = B4Find("Cylinder",capsule.transform).FindChild("pen").GetComponent<ParticleSystem>();
		pen2 = B4Find("Cylinder",capsule.transform).FindChild("Pen2").GetComponent<ParticleSystem>();
		huo = B4Find("Cylinder",capsule.transform).FindChild("huo").GetComponent<ParticleSystem>();
		StaticEventHJ.b4Return += Return;
		if (d1 == null) {
			string pre=Global.ModelPrePath + ARStage.MainActor.path;
			for(int i=1;i<5;i++){
				StartCoroutine(loadSound(pre+i+".mp3",i));
			}
		}
		p1 = shieldCabin.transform.localPosition;
		p2 = robotArm.transform.localPosition;
		p3 = capsule.transform.localPosition;
		resets = false;
		isReturning = false;
		t1 = true;
		t2 = true;
		t3 = true;
		t4 = true;
		t5 = true;
	}
	void OnDestroy(){
		StaticEventHJ.b4Return-=Return;
	}
	
	private Transform B4Find(string name,Transform trans){
		foreach(Transform t in trans){
			if(t.name==name){
				return t.transform;
			}else if(t.childCount>0){
				Transform found=B4Find(name,t);
				if(found!=this.transform){
					return found;
				}
			}
		}
		return this.transform;
	}
	
	IEnumerator loadSound(string path,int i){
		WWW www=new WWW(path);
		yield return www;
		switch(i){
		case 1:
			d1=www.audioClip;
			break;
		case 2:
			d2=www.audioClip;
			break;
		case 3:
			d3=www.audioClip;
			break;
		case 4:
			d4=www.audioClip;
			break;
		}
	}
	
	private void One(){
	}

	public static void Return(){
		isReturning = true;
	}
	// Update is called once per frame
	void Update () {
		if (resets) {
			Reset ();
			resets = false;
		}
		if (isReturning) {
			// Speed grows 0.005 per frame up to 0.5, reached at frame 100 after 25.25 units of
			// fall. After that the capsule drops 0.5 per frame until it passes -178.
			addSpeed += 0.005f;
			if(addSpeed>= 0.5){
				addSpeed=0.5f;
			}
			if(descentPosition >= -178){
				descentPosition -= addSpeed;
			}
			// The first frame moves the capsule to -0.405, so this fires on the second, at -0.415.
			// A milestone with a clip waits for that clip to load, since its flag clears only when
			// the clip is not null.
			if(descentPosition <= -0.41f && d1 != null && t1){
				ButtonEvent.PlaySound(d1,1,1f,false);
				huo.Play ();
				t1 = false;
			}
			if(descentPosition <=-70 && d2 != null && t2 && d2!=null){
				ButtonEvent.PlaySound(d2,1,1f,false);
				t2 = false;
				if(robotArm.animation.isPlaying==false){
					robotArm.animation.Play ("JLS",PlayMode.StopAll);
				}
			}
			if(descentPosition <= -95 && t5){
				robotArm.animation.Stop ("JLS");
				t5 = false;
			}
			// Below -125 the arm moves 6 units down along its local y every frame, and huo is
			// stopped every frame.
			if(descentPosition <= -125){
				robotArm.transform.Translate (Vector3.up*-6);
				if(d3 != null && t3){
					pen2.Play ();
					ButtonEvent.PlaySound(d3,1,1f,false);
					t3 = false;
				}
				huo.Stop ();
			}
			if(descentPosition < -140 && descentPosition > -150){
				if(pen2.isPlaying==true){
					pen2.Stop ();
				}
				if(pen.isPlaying==false){
					pen.Play ();
				}
			}
			if(descentPosition <= -160 && d4 != null && t4){
				ButtonEvent.PlaySound(d4,1,1f,false);
				t4 = false;
			}
			// time counts the seconds spent below -170; pen stops once 4 have passed.
			if(descentPosition <= -170){
				time+=Time.deltaTime;
				if(time >= 4){
					pen.Stop();
				}
			}
			// x and z are forced to 0, so any x or z offset saved in p3 comes back only through
			// Reset.
			capsule.transform.localPosition = new Vector3(0, descentPosition, 0);
		}
	}
	public void Reset(){ 
		capsule.transform.localPosition = p3;
		robotArm.transform.localPosition = p2;
		shieldCabin.transform.localPosition = p1;
		robotArm.animation.Play ("JLS0",PlayMode.StopAll);
		ButtonEvent.stopAllSounds ();
		if (pen.isPlaying == true) {
			pen.Stop();
		}
		if(pen2.isPlaying == true){
			pen2.Stop ();
		}
		if(huo.isPlaying == true){
			huo.Stop ();
		}
		descentPosition = -0.4f;
		addSpeed = 0;
		isReturning = false;
		t1 = true;
		t2 = true;
		t3 = true;
		t4 = true;
		t5 = true;
		time = 0;
	}
}
