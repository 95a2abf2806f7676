/*
 * Runs a five-step rocket separation sequence. Start caches child objects and their local
 * positions, downloads six clips and subscribes T1Button to T5Button to StaticEventHJ step events.
 * Each button acts only when turn holds the previous step, so steps must come in order from 1 to
 * 5. A button releases its parts' rigidbodies to gravity, plays a clip and advances turn. Update
 * moves parts each frame according to turn. The static resets flag makes the next Update call
 * reset, which restores the saved positions and turn 0.
 */
using UnityEngine;
using System.Collections;

public class B2Event : MonoBehaviour {
	private GameObject mainThruster;//推进器
	private GameObject rocket, tyt; //火箭 太阳帆
	private GameObject t1, t2, t3, t4; //推进器
	private GameObject j1, j2, z1, z2; //火箭
	private GameObject shenzhou; //神州
	public ParticleSystem ps;
	public ParticleSystem tytps;
	public ParticleSystem rezhang;
	public ParticleSystem j2ps;
	public AudioClip t1s, t2s, t3s, t4s, t5s, zzs;
	private Vector3 tv1, tv2, tv3, tv4;
	private Vector3 jv1, jv2, zv1, zv2;
	private Vector3 szv, tytv;
	private Vector3 tmpv;
	/// <summary>
	/// Static request flag: any code can set it, and the next Update of an instance runs reset and
	/// clears it.
	/// </summary>
	public static bool resets;
	private int tytFrames = 0;
	private int turn=0;
	/// <summary>
	/// Scale of shenzhou grown in step 5; it starts at 3.6 here, but reset sets it to 0.018.
	/// </summary>
	private float size = 3.6f;
	// Use this for initialization
	void Start () {
		mainThruster = B2Find ("hj", this.gameObject.transform).FindChild ("zhutuiqi").gameObject;
		rocket = B2Find ("huojian",this.gameObject.transform).FindChild ("hj").gameObject;
		tyt = B2Find ("hj", this.gameObject.transform).FindChild("DT").gameObject;
		t1 = mainThruster.transform.FindChild ("polySurface21366").gameObject;
		t2 = mainThruster.transform.FindChild ("polySurface22139").gameObject;
		t3 = mainThruster.transform.FindChild ("polySurface22140").gameObject;
		t4 = mainThruster.transform.FindChild ("polySurface22141").gameObject;
		j1 = rocket.transform.FindChild ("1ji").gameObject;
		j2 = rocket.transform.FindChild ("er-01").gameObject;
		z1 = rocket.transform.FindChild ("______001").gameObject;
		z2 = rocket.transform.FindChild ("______002").gameObject;
		shenzhou = B2Find ("b2",this.gameObject.transform).FindChild ("shenzhou").gameObject;
		ps = B2Find ("huojian",this.gameObject.transform).FindChild ("ps").GetComponent<ParticleSystem>();
		tytps = tyt.transform.FindChild ("tytps").GetComponent<ParticleSystem>();
		rezhang = tyt.transform.FindChild ("rezhang").GetComponent<ParticleSystem>();
		j2ps = j2.transform.FindChild ("j2ps").GetComponent<ParticleSystem>();
		// t1s is public, so a clip assigned in the inspector skips all downloads. The loop builds
		// t1s.mp3 to t5s.mp3 for indices 1 to 5; index 6 is zz.mp3.
		if (t1s == null) {
			string pre=Global.ModelPrePath + ARStage.MainActor.path;
			for(int i=1;i<6;i++){
				StartCoroutine(loadB2Sound(pre+"t"+i+"s.mp3",i));
			}
			StartCoroutine(loadB2Sound(pre+"zz.mp3",6));
		}
		StaticEventHJ.b2OneStep+=T1Button;
		StaticEventHJ.b2TwoStep+=T2Button;
		StaticEventHJ.b2ThreeStep+=T3Button;
		StaticEventHJ.b2FourStep+=T4Button;
		StaticEventHJ.b2FiveStep+=T5Button;
		// Starting local positions, read before any step runs, so reset can put every moved part
		// back.
		tv1 = t1.transform.localPosition;
		tv2 = t2.transform.localPosition;
		tv3 = t3.transform.localPosition;
		tv4 = t4.transform.localPosition;
		jv1 = j1.transform.localPosition;
		jv2 = j2.transform.localPosition;
		zv1 = z1.transform.localPosition;
		zv2 = z2.transform.localPosition;
		szv = shenzhou.transform.localPosition;
		tytv = tyt.transform.localPosition;
		resets = false;
		// Both start stopped and are played only by step 1.
		rezhang.Stop ();
		tytps.Stop ();
	}
	void OnDestroy(){
		StaticEventHJ.b2OneStep-=T1Button;
		StaticEventHJ.b2TwoStep-=T2Button;
		StaticEventHJ.b2ThreeStep-=T3Button;
		StaticEventHJ.b2FourStep-=T4Button;
		StaticEventHJ.b2FiveStep-=T5Button;
	}
	
	/// <summary>
	/// Same search rule as in B1Event: depth-first, and a miss returns this.transform.
	/// </summary>
	private Transform B2Find(string name,Transform trans){
		foreach(Transform t in trans){
			if(t.name==name){
				return t.transform;
			}else if(t.childCount>0){
				Transform found=B2Find(name,t);
				if(found!=this.transform){
					return found;
				}
			}
		}
		return this.transform;
	}

	IEnumerator loadB2Sound(string path,int i){
		WWW www=new WWW(path);
		yield return www;
		switch(i){
		case 1:
			t1s=www.audioClip;
			break;
		case 2:
			t2s=www.audioClip;
			break;
		case 3:
			t3s=www.audioClip;
			break;
		case 4:
			t4s=www.audioClip;
			break;
		case 5:
			t5s=www.audioClip;
			break;
		case 6:
			zzs=www.audioClip;
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (resets) {
			reset ();
			resets = false;
		}
		if (turn == 1) {
			tytFrames++;
			// Frames 1 to 19 each move tyt 0.1 along its local -z, 1.9 units in all; the particle
			// stops follow at frame 30 and after frame 60.
			if(tytFrames < 20){
				tyt.transform.Translate(0,0,-0.1f);
			}
			if(tytFrames==30){
				rezhang.Stop ();
			}
			if(tytFrames>60){
				tytps.Stop();
			}
		} 
		// These four are pushed apart along their local y and z axes every frame until turn
		// changes, on top of the gravity released in step 2.
		if (turn == 2) {
			t1.transform.Translate(0f,0.2f,0);
			t2.transform.Translate(0f,-0.2f,0);
			t3.transform.Translate(0,0,0.2f);
			t4.transform.Translate(0,0,-0.2f);
		}
		// Step 3 has no per-frame motion; step 4 pushes z1 and z2 apart along local y.
		if (turn == 4) {
			z1.transform.Translate(0,0.2f,0);
			z2.transform.Translate(0,-0.2f,0);		
		}
		if (turn == 5) {
			// Grows 0.066 per frame. After reset it starts at 0.018 and needs about 229 frames to
			// reach 15.08; the frame that crosses that value also switches to turn 6 below, so
			// "zhankai" plays once.
			if (size < 15.08f) {
				size +=0.066f;
				shenzhou.transform.localScale = new Vector3(size,size,size);
			}
			if(size >= 15.08f){
				turn = 6;
				shenzhou.animation.Play("zhankai");
				ButtonEvent.PlaySound(zzs,1,1f,false);
			}
		}
	}
	public void T1Button(){
		if (turn==0) {
			tytps.Play ();
			rezhang.Play();
			tyt.rigidbody.useGravity = true;
			tyt.rigidbody.isKinematic=false;
			ButtonEvent.PlaySound(t1s,1,1f,false);
			turn = 1;
			Debug.Log ("11111111111");
		}
	}
	public void T2Button(){
		if (turn==1) {
			t1.rigidbody.useGravity=true;
			t1.rigidbody.isKinematic=false;
			t2.rigidbody.useGravity=true;
			t2.rigidbody.isKinematic=false;
			t3.rigidbody.useGravity=true;
			t3.rigidbody.isKinematic=false;
			t4.rigidbody.useGravity=true;
			t4.rigidbody.isKinematic=false;
			ButtonEvent.PlaySound(t2s,1,1f,false);
			turn = 2;
			Debug.Log ("22222222222");
		}
	}
	public void T3Button(){
		if (turn == 2) {
			ps.Stop ();
			turn = 3;
			j1.rigidbody.useGravity=true;
			j1.rigidbody.isKinematic=false;
			ButtonEvent.PlaySound(t3s,1,1f,false);
			Debug.Log ("33333333");
		}
	}
	public void T4Button(){
		if (turn == 3) {
			z1.rigidbody.useGravity=true;
			z2.rigidbody.useGravity=true;
			z1.rigidbody.isKinematic=false;
			z2.rigidbody.isKinematic=false;
			ButtonEvent.PlaySound(t4s,1,1f,false);
			turn = 4;
			Debug.Log ("4444444444444");
		}
	}
	public void T5Button(){
		if (turn == 4) {
			j2.rigidbody.useGravity=true;
			j2.rigidbody.isKinematic=false;
			j2ps.Stop();
			ButtonEvent.PlaySound(t5s,1,1f,false);
			turn = 5;
			Debug.Log ("55555555555");
		}
	}

	/// <summary>
	/// Making the rigidbodies kinematic again stops physics from moving the parts off the restored
	/// positions. ps and j2ps are played again because steps 3 and 5 stop them.
	/// </summary>
	public void reset(){
		turn = 0;
		shenzhou.animation.Play("shou");
		tytps.Stop ();
		rezhang.Stop ();
		ps.Play ();
		j2ps.Play ();
		t1.transform.localPosition = tv1;
		t2.transform.localPosition = tv2;
		t3.transform.localPosition = tv3;
		t4.transform.localPosition = tv4;
		j1.transform.localPosition = jv1;
		j2.transform.localPosition = jv2;
		z1.transform.localPosition = zv1;
		z2.transform.localPosition = zv2;
		tyt.transform.localPosition = tytv;
		tyt.rigidbody.useGravity = false;
		t1.rigidbody.useGravity = false;
		t2.rigidbody.useGravity = false;
		t3.rigidbody.useGravity = false;
		t4.rigidbody.useGravity = false;
		j1.rigidbody.useGravity = false;
		j2.rigidbody.useGravity = false;
		z1.rigidbody.useGravity = false;
		z2.rigidbody.useGravity = false;
		t1.rigidbody.isKinematic=true;
		t2.rigidbody.isKinematic=true;
		t3.rigidbody.isKinematic=true;
		t4.rigidbody.isKinematic=true;
		z1.rigidbody.isKinematic=true;
		z2.rigidbody.isKinematic=true;
		j1.rigidbody.isKinematic=true;
		j2.rigidbody.isKinematic=true;
		tyt.rigidbody.isKinematic = true;
		tytFrames = 0;
		size=0.018f;
		shenzhou.transform.localScale=new Vector3(size,size,size);
	}
}
