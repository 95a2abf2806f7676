/*
 * Drives the AR viewer's touch UI. Start wires NGUI listeners to the panel, lock, speech and
 * action buttons, and subscribes to StaticHelper's target found and lost events, which OnDestroy
 * removes again. Most press handlers set a boolean flag from the press state, and Update turns
 * each held flag into per-frame movement, rotation or a looping animation on ARStage.MainActor's
 * model. Locking the screen reparents that model under a separate camera and blanks the AR camera;
 * unlocking destroys the actor and restores the AR view. The static sound helpers share one cached
 * AudioListener and play every clip through AudioSources on its GameObject.
 */
using UnityEngine;
using System.Collections;

public class ButtonEvent : MonoBehaviour {
	//重置按钮
	public GameObject ResetButton;
	//隐藏ui面板
	public GameObject HideUI;
	//显示ui面
	public GameObject ShowUI;
	//锁住屏幕
	public GameObject OnLock;
	//解除锁定
	public GameObject OffLock;
	//可移除面板
	public GameObject RemovableMenu;
	//面板根据
	public GameObject MenuRoot;
	//TweenPositon动画组件移动位置
	TweenPosition MenuTween;

	/// <summary>
	/// Parent that the main model is moved under while the screen is locked.
	/// </summary>
	public GameObject cusCamera;

	/// <summary>
	/// Switched on in lock mode and off on unlock, opposite to ArLight.
	/// </summary>
	public GameObject LockLight;
	
	public GameObject ArLight;
	//锁住屏幕时候打开的摄像机
	public GameObject CustomCamera;

	/// <summary>
	/// Registered in Global.Lockobj under its own name during Start.
	/// </summary>
	public GameObject LockGameObj;

	//主模型的Transform
	private Transform mainModel;
	//AR场景中的GameObject
	private Transform arGround;
	//AR场景中的摄像机
	private Transform arCamera;

	/// 显示对文本
	public GameObject Tex_Manual_01;
	
	/// 上一步按钮
	public GameObject Btn_Manual_01;

	/// 显示对文本
	public GameObject Tex_Manual_02;
	
	/// 上一步按钮
	public GameObject Btn_Manual_02;

	/// 显示对文本
	public GameObject Tex_Manual_03;
	
	/// 上一步按钮
	public GameObject Btn_Manual_03;

	
	//左侧按钮组
    public GameObject[] LeftButtons = new GameObject[3];


	//右侧按钮组
	public GameObject[] RightButtons=new GameObject[17];
	
	//移动速度
	private float UpSpeed = 20.0f;
	//旋转速度
	private float RotateSpeed = 18.0f;

	//动作状态
	private bool isLongClaw;
	//钻天长
	private bool isUp;
	//钻地形
	private bool isDown;
	//左转
	private bool isTurnLeft;
	//右转
	private bool isTurnRight;
	//飞行
	private bool isFlight;
	//坐船
	private bool isShip;
	//坦克
	private bool isCarDrive;



	//火焰
	private Transform fireParticle;

	//声音组件
	private static AudioListener mListener;
	// Use this for initialization
	void Start () {

	
		//获取主场景中的GameObject
		arGround = GameObject.FindGameObjectWithTag ("ARGround").transform;
		//获取AR摄像机的Transform
		arCamera=GameObject.FindGameObjectWithTag ("arcamera").transform;

	    Screen.orientation = ScreenOrientation.Landscape;
		//手册
		StartCoroutine (HandleManual());
		//添加动态动画
		AddTweenAnimToRemovableMenu ();
		//添加按钮监听事件
		AddButtonEvents ();
		//添加按钮事件
		AddButtonsTransform ();

		//扫描找到图片显示
		StaticHelper.foundTargetEvent += new FoundTargetHandler (ShowMenuRoot);
		//隐藏显示
		StaticHelper.missTargetEvent += new MissTargetHandler (HideMenuRoot);



		//存储物体
		Global.Lockobj.Add (LockGameObj.name,LockGameObj);
		Global.ResetBtn [ResetButton.name] = ResetButton;
		// NGUI raises onPress with true on press and false on release, so StringSceneReset runs on
		// both edges.
		UIEventListener.Get (ResetButton).onPress = StringSceneReset;


	}


	/// 手册显示方法
	private
		IEnumerator
			HandleManual() 
	{
		// The manual shows only while no PlayerPrefs key exists for the current book database.
		// ClickManual03 writes that key, so each database shows the manual once.
		if (PlayerPrefs.HasKey ("show_manual" + UpdateThread.LoadingDataBaseName)) 
		{
			yield break;
		}
		// Listeners are wired before the first page appears, so the page can be clicked at once.
		InitManualsBtnListener ();
		HandleManualStart ();
		// Yields once; the coroutine does nothing after this.
		yield return 0;
	}
	
	
	private void InitManualsBtnListener()
	{
		UIEventListener.Get(Btn_Manual_01).onClick = ClickManual01;
		UIEventListener.Get(Btn_Manual_02).onClick = ClickManual02;
		UIEventListener.Get(Btn_Manual_03).onClick = ClickManual03;
		
	}
	
	private void HandleManualStart()
	{
		// Only the first page is opened here; clicks then advance from page 01 to 02 to 03.
		Tex_Manual_01.SetActive (true);
	}
	
	private void ClickManual01(GameObject obj)
	{
		Tex_Manual_01.SetActive (false);
		Tex_Manual_02.SetActive (true);
	}

	private void ClickManual02(GameObject obj)
	{
		Tex_Manual_01.SetActive (false);
		Tex_Manual_02.SetActive (false);
		Tex_Manual_03.SetActive (true);
	}

	private void ClickManual03(GameObject obj)
	{
		Tex_Manual_03.SetActive (false);
		// The stored value does not matter, because HandleManual only checks that the key exists.
		PlayerPrefs.SetString ("show_manual"+UpdateThread.LoadingDataBaseName,"no");
	}
	
	// Update is called once per frame
	void Update () {
		//设置移动方法
		if (isLongClaw) {
			// Each flag mirrors whether its button is held, so these calls repeat every frame
			// until release.
			Claw ();		
		}

		if (isUp) {
			UpStart();		
		}

		if (isDown) {
			DownStart();		
		}

		if (isTurnLeft) {
			TurnLeftStart();	
		}

		if (isTurnRight) {
			TurnRightStart();		
		}

		if (isFlight) {
			// StartPlayAnimation restarts a clip only when it is not already playing, so holding
			// the button keeps the clip running.
			StartPlayAnimation("Flight");		
		}

		if (isShip) {
			StartPlayAnimation("Ship");		
		}

		if (isCarDrive) {
			StartPlayAnimation("A1");		
		}
	}

	void OnDestroy()
	{
		// Delegate equality compares target and method, so these new delegates remove the ones
		// added in Start.
		StaticHelper.foundTargetEvent -= new FoundTargetHandler (ShowMenuRoot);
		StaticHelper.missTargetEvent -= new MissTargetHandler (HideMenuRoot);
	}

	//添加动态动画
	void AddTweenAnimToRemovableMenu()
	{
		// The tween slides the menu down by its UISprite height. With localPosition y 100 and a
		// sprite height of 80, it moves from y 100 to y 20 over 0.5 seconds.
		MenuTween = RemovableMenu.AddComponent<TweenPosition> ();

		MenuTween.from = new Vector3 (RemovableMenu.transform.localPosition.x, RemovableMenu.transform.localPosition.y, RemovableMenu.transform.localPosition.z);
		MenuTween.to=new Vector3(RemovableMenu.transform.localPosition.x,RemovableMenu.transform.localPosition.y-RemovableMenu.GetComponent<UISprite>().localSize.y,RemovableMenu.transform.localPosition.z);
		MenuTween.duration = 0.5f;
		// Disabled so that it does not start playing as soon as it is added.
		MenuTween.enabled = false;
	}

	//将右侧GameObject加入到RightButtons中
	void AddButtonsTransform()
	{
		// Every slot must be assigned, since each one's name is read and used as its key in
		// Global.Buttons.
		for (int i=0;i<RightButtons.Length;i++) {
			Global.Buttons.Add (RightButtons[i].name,RightButtons[i]);
		}
	}

	//添加按钮事件
	void AddButtonEvents()
	{

		UIEventListener.Get (HideUI).onClick = HideUIEvent;
		UIEventListener.Get (ShowUI).onClick = ShowUIEvent;


		//监听左侧按钮事件
        UIEventListener.Get(LeftButtons[0]).onPress = SpeakChineseName;
        UIEventListener.Get(LeftButtons[1]).onPress = SpeakEnglishName;
        UIEventListener.Get(LeftButtons[2]).onPress = SpeakDescription;

		//监听右侧按钮事件
        UIEventListener.Get(RightButtons[0]).onPress = AnimateClawEvent;
        UIEventListener.Get(RightButtons[1]).onPress = AnimateHowlEvent;
        UIEventListener.Get(RightButtons[2]).onPress = AnimateFlyEvent;
        UIEventListener.Get(RightButtons[3]).onPress = UpEvent;
        UIEventListener.Get(RightButtons[4]).onPress = DownEvent;
        UIEventListener.Get(RightButtons[5]).onPress = LeftEvent;
        UIEventListener.Get(RightButtons[6]).onPress = RightEvent;
        UIEventListener.Get(RightButtons[7]).onPress = FlightEvent;
        UIEventListener.Get(RightButtons[8]).onPress = ShipEvent;
        UIEventListener.Get(RightButtons[9]).onPress = CarDriveEvent;
        // Only slots 0 to 10 get handlers, but AddButtonsTransform still registers every slot.
        UIEventListener.Get(RightButtons[10]).onPress = MilitaryFireEvent;


		//监听锁住屏幕
		UIEventListener.Get (OnLock).onClick = OnLockEvent;
		//监听接触屏幕
		UIEventListener.Get (OffLock).onClick = OffLockEvent;

	}


	//显示可移除面板
	void ShowMenuRoot()
	{
		if(MenuRoot==null)
		{
			Debug.Log("MenuRoot is null !!!!!!!!!!!!!!!!!!!!!!!!");
		}
		MenuRoot.SetActive (true);
	}

	//隐藏移除面板
	void HideMenuRoot()
	{
		MenuRoot.SetActive (false);
	}


	//隐藏UI事件
	private
    void HideUIEvent(GameObject bn)
	{
		ARStage.allowTouch = false;
		HideUI.SetActive (false);
		ShowUI.SetActive (true);
		
	}

	//显示UI事件
	void ShowUIEvent(GameObject bn)
	{	
		ARStage.allowTouch = false;
		ShowUI.SetActive (false);
		HideUI.SetActive (true);
	}

	//锁住屏幕方法
	void OnLockEvent(GameObject btn)
	{
		// In lock mode the model becomes a child of cusCamera, so it follows that camera instead
		// of the AR target. A culling mask of 0 makes the AR camera render no layers.
		ARStage.allowTouch = false;
		ARStage.islockScreen = true;
		CustomCamera.SetActive (true);

		if (ARStage.MainActor != null) {
				//获取主模型的Transform
				mainModel = ARStage.MainActor.MainModel.transform;
				//将主模型变为摄像机的子集
				mainModel.parent = cusCamera.transform;
				//将AR场景中的摄像机的显示层设置0
				arCamera.GetComponent<Camera> ().cullingMask = 0;
				// When interact is neither RADOM nor AND, the model is placed in front of the
				// camera and its scale is doubled. A model named 100(Clone) gets its own position
				// and angle.
				if (ARStage.MainActor.interact != INTERACT.RADOM &&
			    ARStage.MainActor.interact != INTERACT.AND) {
						if (mainModel.name == "100(Clone)") {
							mainModel.localPosition = new Vector3 (0, -1000, 1000);
							mainModel.localRotation = Quaternion.Euler (-26, 1.3f, 1.4f);
						} else {
							mainModel.localPosition = new Vector3 (0, 0, 650);
							mainModel.localRotation = Quaternion.Euler (-90f, 0, 0);
						}

						// This multiplies the current scale, so a scale of 1.5 becomes 3 on each
						// axis.
						mainModel.localScale = new Vector3 (mainModel.localScale.x * 2, mainModel.localScale.y * 2, mainModel.localScale.z * 2);

				} else {
						// For RADOM and AND the model sits farther away, the AR ground is hidden
						// and the scale is tripled. For AND the scale is first set to 2000, so it
						// ends at 6000 on each axis.
						mainModel.localPosition = new Vector3 (-20, -1000, 4000);
						mainModel.localRotation = Quaternion.Euler (15, -180f, 0);
						if (ARStage.MainActor.interact == INTERACT.AND) {
								mainModel.localScale = new Vector3 (2000f, 2000f, 2000f);
						}
						//隐藏AR GameObject
						arGround.gameObject.SetActive (false);


					mainModel.localScale = new Vector3 (mainModel.localScale.x*3, mainModel.localScale.y*3, mainModel.localScale.z*3);
				}


		}

		// The button and light swap happens even when there is no main actor.
		OnLock.SetActive (false);
		OffLock.SetActive (true);
			LockLight.SetActive(true);
		ArLight.SetActive (false);

	}

	//解决主场景锁定状态
	void OffLockEvent(GameObject btn)
	{
		ARStage.allowTouch = false;
		// The AR ground is restored first. With a main actor, the camera mask -1 (all bits set)
		// re-enables every layer, then the model is destroyed, the actor is removed from the stage
		// and sounds stop.
		ARStage.islockScreen = false;
		//打开AR GameObject
		arGround.gameObject.SetActive (true);
		
		//如果主角不为空，则将主角的Transform更改到主场景中
		if (ARStage.MainActor != null) {
			//将AR摄像机 显示层 设置成-1，也就是everything
            arCamera.GetComponent<Camera>().cullingMask = -1;
			//销毁主角
			Destroy (ARStage.MainActor.MainModel);
				// 移除舞台
				ARStage.delActorFromStage (
                    ARStage.MainActor);
				//停止播放声音
				stopAllSounds ();
				//垃圾回收
				System.GC.Collect ();
		}
		OnLock.SetActive (true);
		OffLock.SetActive (false);
			LockLight.SetActive(false);
		ArLight.SetActive (true);
		CustomCamera.SetActive (false);
	}

	
	//重置按钮
	public void ResetOneEvent(GameObject btn){
		// The reset itself is left to StaticHelper.
		StaticHelper.StringResetOne ();
	}

	//左侧按钮组事件
		private void SpeakChineseName(GameObject obj, bool state) {
        ARStage.allowTouch = false;
		
		// Speech plays only on release (state false), so holding the button says nothing until it
		// is let go.
		if (!state) {
						// PlaySound stops every other sound before starting this clip.
						PlaySound (ARStage.MainActor.function.Chinese, 1, 1f, false);
						Debug.Log ("--------------->speak chinese "+ARStage.MainActor.function.Chinese.name);
				}  
		}

		private void SpeakEnglishName(GameObject obj, bool state) {
        ARStage.allowTouch = false;

		if (!state) {
						PlaySound (ARStage.MainActor.function.English, 1, 1f, false);
				}  
		}

		private void SpeakDescription(GameObject obj, bool state) {
        ARStage.allowTouch = false;
		
		if (!state) {
						//停止播放声音
						stopAllSounds ();
						//播放介绍声音
						if(ARStage.MainActor.function.Narrate!=null)
				PlaySound (ARStage.MainActor.function.Narrate, 1, 1f, false);
				}  
		}

		/// <summary>
		/// Only clears allowTouch; nothing else happens.
		/// </summary>
		private void ShotScreen(GameObject obj, bool state) {
		ARStage.allowTouch = false;
		}
		
		
		private void StringSceneReset(GameObject obj, bool state) {
		// Sets ARStage.state to 0, replays the first step clip, shows the model's child named A1
		// and hides the reset button.
		ARStage.state = 0;
		//播放走者围着瓶子走声音
		PlaySound (ARStage.MainActor.stringStep.OneStepAC, 1, 1f, false);
		//设置走者显示
		ARStage.MainActor.MainModel.transform.FindChild ("A1").gameObject.SetActive (true);
		//隐藏重置按钮
		ResetButton.SetActive (false);
		}
		
//右侧按钮组事件
	    private
        void AnimateClawEvent(GameObject obj, bool state) {
        ARStage.allowTouch = false;

			Debug.Log("++++++++LongWalk++++++++++++++++++++++++++++"+ state);

			// While this is true, Update calls Claw every frame.
			isLongClaw = state;

			if (!state) {
		 // On release, WALK is switched to play once, so the current cycle finishes and then stops
		 // instead of looping.
		 ARStage.MainActor.MainModel.animation ["WALK"].wrapMode = WrapMode.Once;
		}
	}


	//走
	void Claw()
	{
		ARStage.hasTarget = false;
		

		// WALK starts only when it is not already playing, with a 0.2 second cross-fade that stops
		// other clips, so the per-frame calls do not restart it.
		if (!ARStage.MainActor.MainModel.animation.IsPlaying("WALK")) {

			//停止播放读书之前的声音
			stopAllSounds();
			
			ARStage.MainActor.acting = ACTION.WALK;
			ARStage.MainActor.MainModel.animation.CrossFade("WALK", 0.2f, PlayMode.StopAll);
					if(ARStage.MainActor.function.Claw!=null)
			PlaySound(ARStage.MainActor.function.Claw, 1, 1f, false);
		}
	}


        private
        void AnimateHowlEvent(GameObject obj, bool state) {
			// state is not checked, so this runs on both press and release. The IsPlaying guard
			// keeps the second edge from restarting SOUND while it still plays.
			ARStage.hasTarget = false;
			
			Debug.Log ("--------------------------------->State:" + state);
			
			if (!ARStage.MainActor.MainModel.animation.IsPlaying("SOUND")) {
							stopAllSounds();
					ARStage.MainActor.acting = ACTION.SOUND;
					ARStage.MainActor.MainModel.animation ["SOUND"].wrapMode = WrapMode.Once;
					ARStage.MainActor.MainModel.animation.CrossFade ("SOUND", 0.2f, PlayMode.StopAll);
					if(ARStage.MainActor.function.Howl!=null)
					PlaySound (ARStage.MainActor.function.Howl, 1f, 1f, false);
			}
		}

		private
        void AnimateFlyEvent(GameObject obj, bool state) {
		}

//上升
       private
        void UpEvent(GameObject obj, bool state) {
        ARStage.allowTouch = false;

			isUp = state;

	}

	void UpStart()
	{
		// Moves UpSpeed units per second along the model's local up axis. At 60 frames per second
		// that is about 20 × 1/60 ≈ 0.33 units a frame.
		ARStage.MainActor.MainModel.transform.Translate(Vector3.up*Time.deltaTime * UpSpeed);
	}
//下降
		private
       void DownEvent(GameObject obj, bool state) {
        ARStage.allowTouch = false;

			isDown = state;


		}
		void DownStart()
	{
		// Same speed as UpStart, with the direction negated.
		ARStage.MainActor.MainModel.transform.Translate(Vector3.up*Time.deltaTime * -UpSpeed);
	}

//左转
		private
        void LeftEvent(GameObject obj, bool state) {
        ARStage.allowTouch = false;

			isTurnLeft = state;

		}

	void TurnLeftStart()
	{
		
		// Turns about the local up axis at 18 degrees per second, negative for left, so a 5 second
		// hold turns 90 degrees.
		ARStage.MainActor.MainModel.transform.Rotate(Vector3.up*Time.deltaTime*-RotateSpeed);
		
	}

//右转
		private
        void RightEvent(GameObject obj, bool state) {
        ARStage.allowTouch = false;

			isTurnRight = state;

		}

	void TurnRightStart()
	{
		
		// Same rate as TurnLeftStart with a positive sign.
		ARStage.MainActor.MainModel.transform.Rotate(Vector3.up*Time.deltaTime*RotateSpeed);
		
	}

//飞机
		private
        void FlightEvent(GameObject obj, bool state) {
        ARStage.allowTouch = false;

			isFlight = state;

			// Releasing flight stops all sounds; the ship and car handlers do not.
			if (!state) {
			stopAllSounds ();	}
	}

	



//船
	private
        void ShipEvent(GameObject obj, bool state) {
        ARStage.allowTouch = false;

			isShip = state;
	}


//车
		private
        void CarDriveEvent(GameObject obj, bool state) {
        ARStage.allowTouch = false;

			isCarDrive = state;

		Debug.Log ("--------->" + isCarDrive);
	}


		//播放动画
		void StartPlayAnimation(string animationName)
		{
				// Play with StopAll starts only a clip that is not running. Flight, ship and car
				// all play MachineSound when their clip starts.
				if (!ARStage.MainActor.MainModel.animation.IsPlaying(animationName)) {
						//停止播放读书之前的声音
						stopAllSounds ();
						Debug.Log ("----------->Car is playiny");
						ARStage.MainActor.MainModel.animation.Play (animationName, PlayMode.StopAll);
						if(ARStage.MainActor.function.MachineSound!=null)
						{
							Debug.Log ("----------->Sound  Car is playiny");
							PlaySound (ARStage.MainActor.function.MachineSound, 1, 1f, false);

						}
				}
		}




	  //军事手册
		private
        void MilitaryFireEvent(GameObject obj, bool state) {
		ARStage.hasTarget = false;
		// Acts only on press. The particle found by name is only logged; the effect shown is the
		// direct child named fireParticle.
		if (state) {
						Debug.Log("------>"+ARStage.MainActor.ParticleName);
				Debug.Log("------>"+ARStage.MainActor.MainModel.transform);
				fireParticle = find(ARStage.MainActor.ParticleName, ARStage.MainActor.MainModel.transform);
				if (!ARStage.MainActor.MainModel.animation.IsPlaying ("Fire")) {
					//停止播放读书之前的声音
					stopAllSounds();
					ARStage.MainActor.acting = ACTION.FIRE;
		
					Debug.Log ("------------>" + fireParticle);
					ARStage.MainActor.MainModel.transform.FindChild ("fireParticle").gameObject.SetActive (true);
										ARStage.MainActor.MainModel.animation.CrossFade ("Fire", 0.2f, PlayMode.StopAll);
					if(ARStage.MainActor.function.MachineSound!=null)	
				    {
						Debug.Log("@@@@@@@@@@@@@@@@@"+ARStage.MainActor.function.MachineSound.name);
						PlaySound(ARStage.MainActor.function.MachineSound, 1, 1f, false);
					}
					
					// fireParticle is hidden again after one second, however long the Fire clip
					// runs.
					StartCoroutine(WaitPlayStop(1f));
				}
		}
	}

	//查找复杂游戏物体的子物体
	Transform find(string name,Transform trans)
	{
		// Compares the names of trans's children and searches into children that have their own.
		// If the loop ends without a match, it returns this component's own transform, not null.
		foreach (Transform tran in trans) {
			if(tran.name==name)
			{
				return tran.transform;

			}
			else{

				if(tran.childCount>0)
					return find(name,tran);
			}


		}

		return transform;
	}



	IEnumerator WaitPlayStop(float waitTime)
	{
		yield return new WaitForSeconds (waitTime);
		ARStage.MainActor.MainModel.transform.FindChild ("fireParticle").gameObject.SetActive (false);
	}
		
		//播放声音
		public static AudioSource PlaySound(AudioClip clip, float volume = 1f, float pitch = 1f, bool soundLoop = false) {
		         // Stops all sounds first, so this helper plays one clip at a time.
		         stopAllSounds();
				// The volume is scaled by the stored Sound preference (default 1). With volume 1
				// and a preference of 0.005, the product is below 0.01 and nothing plays.
				volume *= PlayerPrefs.GetFloat("Sound", 1f);
		
				if (clip != null && volume > 0.01f) {
						// The first AudioListener found is cached in a static field shared with
						// stopAllSounds and PauseSound.
						if (mListener == null) {
								mListener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
								if (mListener != null)
										mListener.enabled = true;
						}
		
						if (mListener != null && mListener.enabled && GetActive(mListener.gameObject)) {
								AudioSource ad = null;
								AudioSource[] adArray = mListener.gameObject.GetComponents<AudioSource>();
								// stopAllSounds has just run, so every source is idle and the loop
								// ends on the last one. A new AudioSource is added only when the
								// listener's GameObject has none.
								for(int i = 0; i < adArray.Length; i++){
										if(!adArray[i].isPlaying){
												ad = adArray[i];
										}
								}
		
								if (ad == null)
										ad = mListener.gameObject.AddComponent<AudioSource>();
								ad.pitch = pitch;
								ad.clip = clip;
								ad.loop = soundLoop;
								if(!ad.isPlaying){ad.Play();}
								// Returns the source so callers can control it. The result is null
								// when the clip is null, the volume is too low or no active
								// listener exists.
								return ad;
						}
				}
				return null;
		}
		
		//停止播放声音
		public static void stopAllSounds() {
		// Exceptions are swallowed, so when no listener can be found, nothing is stopped.
		try {
		if (mListener == null) {
						mListener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
						mListener.enabled = true;
				}
		
		if (mListener != null) {
						AudioSource[] adArray = mListener.gameObject.GetComponents<AudioSource>();
		
						if (adArray != null) {
								for (int i = 0; i < adArray.Length; i++) {
										// Only AudioSources on the listener's GameObject are
										// stopped, not other sources in the scene.
										adArray [i].Stop ();
								}
						}
				}
		} catch (System.Exception) {
		}
		}
	//暂停播放声音
	public static void PauseSound() {
		try {
		if (mListener == null) {
			mListener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
			mListener.enabled = true;
		}
		
		if (mListener != null) {
			AudioSource[] adArray = mListener.gameObject.GetComponents<AudioSource>();
			
			if (adArray != null) {
				for (int i = 0; i < adArray.Length; i++) {
					// Pause keeps each source's playback position, unlike stopAllSounds.
					adArray [i].Pause();
				}
			}
		}
		} catch (System.Exception) {
		}
	}
		/// <summary>
		/// Unity's bool conversion is false for null or destroyed objects, and activeInHierarchy
		/// also needs every parent to be active.
		/// </summary>
		public static bool GetActive(GameObject go) { return (bool)go && go.activeInHierarchy; }

}
