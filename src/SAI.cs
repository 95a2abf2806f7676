/*
 * Loads and shows the 3D model and sounds for one AR actor while its card is tracked, and removes
 * them when the card is lost. Update polls the actor's needShow flag: on true it calls show, which
 * starts loadMainModel and picks a sound loader by the actor's interact kind; on false it unloads
 * the bundle, destroys the model and removes the actor from ARStage. Downloads run as WWW
 * coroutines. Each loadSound overload stores its clip in the shared ARActor data, so clips already
 * present are not fetched again on a later show. The www field links Update, loadMainModel and
 * OnDisable as the handle of the loaded bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SAI : MonoBehaviour {

    public ARActor ara;
    public string ActorName;
	/// <summary>
	/// True from the moment the model is instantiated until teardown; Update tears down only a
	/// model that is showing.
	/// </summary>
	bool isShowing;
	public bool isFind = false;
    private string fullpath, soundPath;
	
	/// <summary>
	/// Set at the start of loadMainModel, before its first yield, so it is already non-null when
	/// show returns. This keeps Update from calling show again while the bundle downloads.
	/// </summary>
	WWW www;
    // Use this for initialization
	void Start () {
		isShowing = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(ara!=null)
		{
	        if(!ara.needShow)
	        {
	            // While the screen is locked, the model stays even after the card is lost.
	            if(isShowing&&!ARStage.islockScreen)
	            {
	                // Unload(true) also destroys the objects that were loaded from the bundle. OnDisable
	                // may have unloaded it already.
	                if(www != null)
	                {
	                    www.assetBundle.Unload(true);
	                    www.Dispose();
	                }
					www = null;
					Destroy(ara.MainModel);
					ARStage.delActorFromStage(ara);
					ButtonEvent.stopAllSounds();
					ara.MainModel = null;
					this.StopAllCoroutines();
					isShowing = false;
					isFind = false;
					System.GC.Collect();
				}
	            return;
	        }
			if(!isShowing&&www==null)
			{
				show();
				isFind = true;
				ARStage.addActorToStage(ara);
          
			}
		}
		else
		{
			// This lookup repeats every frame until the actor named ActorName appears in
			// ARStage.Actors. STANDBY plays only if MainModel already exists, because
			// PlayAnimation skips a null model.
			if(ARStage.Actors.ContainsKey(ActorName))
			{
				ara = ARStage.Actors[ActorName];
				PlayAnimation("STANDBY");
			}
		}
	}
	
	public void show()
	{
        try{
            // Kinds with a fixed model load the bundle named by mainModelName and use the actor
            // folder as the prefix for sound names.
            if(ara.interact != INTERACT.RADOM)
            {
				fullpath = Global.ModelPrePath + ara.path +  ara.mainModelName  + ".unity3d";
				soundPath = Global.ModelPrePath + ara.path;
                Debug.Log("----------->>>"+ara.path);
            }
            else
            {
                // Range with int arguments excludes the upper bound, so i is 1 to 5; with i at 3,
                // the bundle is otherName3.unity3d in the actor folder.
                int i = UnityEngine.Random.Range(1, 6);
                fullpath = Global.ModelPrePath + ara.path + ara.otherName + i.ToString() + ".unity3d";
				// For RADOM, soundPath is a whole mp3 file and LoadRADOMResource loads it as it is.
				// Other kinds get a folder prefix.
				soundPath = Global.ModelPrePath + ara.path + ara.otherName + i.ToString()+".mp3";
                Debug.Log("--------=====++++++++>randomModel"+i.ToString());
            }
			StartCoroutine(loadMainModel(fullpath));
			switch(ara.interact)
			{
				case INTERACT.AND:
					LoadANDResource(soundPath);
					break;
				case INTERACT.STRING:
					LoadSTRINGResource(soundPath);
					break;
				// ALONE loads no sounds here; loadMainModel scales its model and adds its script.
				case INTERACT.ALONE:
					break;
				case INTERACT.OTHER:
					LoadOTHERResource(soundPath);
					break;
				case INTERACT.RADOM:
					LoadRADOMResource(soundPath);
                    // say.mp3 is loaded as Narrate, which loadSound plays one frame after it
                    // arrives; a clip that is already cached plays at once instead.
                    if (ara.function.Narrate == null)
                    {
                        StartCoroutine(loadSound(Global.ModelPrePath + ara.path + "say.mp3", ara.function, 1));
                        Debug.Log("---------)))))))))" + Global.ModelPrePath + ara.path + "say.mp3");
                    }
                    else
                    {
                        ButtonEvent.PlaySound(ara.function.Narrate, 1, 1, false);
                        Debug.Log("--------->>>>11111 is play ara funsssss");
                    }
					break;
				default:
					break;
			}
        }
        catch(System.Exception e)
        {
            // Only errors raised before each coroutine's first yield reach this block; failures
            // later inside the coroutines are not caught here.
            NGUIDebug.Log(e.ToString());
        }
	}
	
	void LoadANDResource(string soundPath)
	{
		// Only clips still null on ara.function are fetched, so a second show reuses those from
		// the first. The file names are the actor's name with _ch and _en suffixes.
		if(ara.function.Chinese == null)
		{
			StartCoroutine(loadSound(soundPath + ara.name + "_ch.mp3", ara.function, 2));
		}
		if(ara.function.English == null)
		{
			StartCoroutine(loadSound(soundPath + ara.name + "_en.mp3", ara.function, 3));
		}
		LoadIfAudio(soundPath);
		LoadFingerEventSound(soundPath);
	}
	
	
	void LoadSTRINGResource(string soundPath)
	{
		
		if(ara.function.Narrate == null)
		{
			StartCoroutine(loadSound(soundPath + "Narrate.mp3", ara.function, 1));
		}
		

		if(ara.function.Chinese == null)
		{
			StartCoroutine(loadSound(soundPath + "Chinese.mp3", ara.function, 2));
		}
		
		if(ara.function.English == null)
		{
			StartCoroutine(loadSound(soundPath + "English.mp3", ara.function, 3));
		}
		
		LoadIfAudio(soundPath);
		if(ara.stringStep.StartVoiceover == null)
		{
			StartCoroutine(loadSound(soundPath + "start.mp3", ara.stringStep, 6));
		}
		if(ara.stringStep.EndVoiceover == null)
		{
			StartCoroutine(loadSound(soundPath + "end.mp3", ara.stringStep, 7));
		}
		int max = ara.stateAllNum;
        // Step clips 1 to stateAllNum are fetched on every show, without the null check the other
        // clips get; loadSound stores indices 1 to 5 in the numbered step fields.
        for (int i = 1; i < max + 1; i++)
        {
			StartCoroutine(loadSound(soundPath + i.ToString() + "step.mp3", ara.stringStep, i));
        }
		// Playback runs on timers, not on load completion: the start voiceover plays at 1.5
		// seconds and step one at 5.5 seconds, each only if its clip has arrived by then.
		StartCoroutine(WaitPlayStartVoiceover(1.5f));
        StartCoroutine(WaitPlayOneStepAC(5.5f));
        // Waits for MainModel if it is not loaded by then; it needs a direct child named "A1".
        StartCoroutine(WaitSetA2ObjActive(1.5f));
	}
	
	void LoadALONEResource(string path)
	{
		
	}
	
	void LoadRADOMResource(string path)
	{

		if(ara.function.Song == null)
		{
	        StartCoroutine(loadSound(soundPath, ara.function, 6));
		}
	}
	
	void LoadOTHERResource(string soundPath)
	{
		
		// A song already cached starts right away; a new one is started by loadSound once it has
		// downloaded.
		if(ara.function.Song == null)
		{
			StartCoroutine(loadSound(soundPath + "song.mp3", ara.function, 7));
		}
		
		else
		{
			ButtonEvent.PlaySound(ara.function.Song, 1, 1, true);
		}
		// Step sound names are file names appended to the actor folder; steps that already have a
		// clip, or have no name, are skipped.
		foreach(ScenenStepFinerEvent sfe in ara.stepFingerEvents)
		{
			if(sfe.stepSound == null && sfe.stepSoundName != null)
			{
				StartCoroutine(loadSound(soundPath + sfe.stepSoundName, sfe));
			}
		}
	}
	
	IEnumerator loadMainModel(string path)
	{
		
		www = new WWW(path);
		yield return www;
		// A failed load leaves the stage; the card must be found again to retry.
		if(www.error != null)
		{
			www = null;
			ara.needShow = false;
			isFind = false;
			ARStage.delActorFromStage(ara);
			yield break;
		}
		// mainAsset is instantiated and parented under this target at zero local position, so it
		// follows the tracked card.
		ara.MainModel = (GameObject)Instantiate(www.assetBundle.mainAsset);
		ara.MainModel.transform.parent = gameObject.transform;
		ara.MainModel.transform.localPosition = new Vector3(0, 0, 0);
        // RADOM models are turned 180 degrees about Y and get no Default animation. All other
        // kinds keep an identity rotation and start Default looping if the model has that clip.
        if(ara.interact != INTERACT.RADOM)
		{
			ara.MainModel.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			PlayAnimation("Default");
		}
        else
        {
            ara.MainModel.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        }
		isShowing = true;
		
		if(ara.interact == INTERACT.ALONE && ara.MainModel != null)
		{
			// ALONE models are shrunk to 0.005 of their size. When andClassName is set, the
			// component of that name is added by string.
			ara.MainModel.transform.localScale = new Vector3(0.005f, 0.005f, 0.005f);
			
			if (ara.andClassName != null)
			{
				ara.MainModel.AddComponent(ara.andClassName);
			}
		
		}
	}
	
	void LoadFingerEventSound(string fingerSoundPath)
	{
		foreach(FingerEvent fe in ara.fingerEvents)
		{
			// soundName is appended to the folder path as a file name.
			if(fe.sound == null && fe.soundName != null)
			{
				StartCoroutine(loadSound(fingerSoundPath + fe.soundName , fe));
			}
		}
	}
	
	void LoadIfAudio(string soundPath)
	{
		switch (ara.kind) 
		{	
			case KIND.ANIMAL:
	
			// Animals fetch Howl and Claw only when their flags are set. Ships, vehicles, aircraft
			// and weapons all share the MachineSound slot and differ only in file name.
			if (ara.hasHowlAudio  && 
				ara.function.Howl == null)
			{
				StartCoroutine(loadSound(soundPath + "Howl.mp3", ara.function, 5));
			}
			
			if (ara.hasClawAudio &&
				ara.function.Claw == null)
			{	
				StartCoroutine(loadSound(soundPath + "Claw.mp3", ara.function, 4));
			}
			break;
			case KIND.SHIP:
			if (ara.function.MachineSound == null)
			{	
				StartCoroutine(loadSound(soundPath + "Ship.mp3", ara.function, 6));
			}
				
			
			break;
			
			case KIND.VEHICLE:
            if (ara.function.MachineSound == null)
			{
				StartCoroutine(loadSound(soundPath + "Car.mp3", ara.function, 6));
			}
				
			break;
			
			case KIND.AIRCRAFT:
            if (ara.function.MachineSound == null)
			{
				StartCoroutine(loadSound(soundPath + "Flight.mp3", ara.function, 6));
			}
				
			break;
			
			case KIND.WEAPON:
            if (ara.function.MachineSound == null)
			{
				StartCoroutine(loadSound(soundPath + "Fire.mp3", ara.function, 6));
			}
			break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Each overload waits for the download, then stores the request's audioClip in the field its
	/// caller named.
	/// </summary>
	IEnumerator loadSound(string path, FingerEvent fe)
	{

		 WWW  sound = new WWW(path);
		yield return sound;
		fe.sound = sound.audioClip;
		
	}
	
	IEnumerator loadSound(string path, ScenenStepFinerEvent sfe)
	{
		WWW sound = new WWW(path);
		yield return sound;
		sfe.stepSound = sound.audioClip;
	}
	
	IEnumerator loadSound(string path, StringStep ss, int i)
	{

		 WWW  sound = new WWW(path);
		yield return sound;
		
		// Indices 1 to 5 are the numbered step clips, 6 is the start voiceover and 7 the end
		// voiceover; any other index stores nothing.
		switch (i)
		{
			case 1:
				ss.OneStepAC = sound.audioClip;
				break;
			case 2:
				ss.TwoStepAC = sound.audioClip;
				break;
			case 3:
				ss.ThreeStepAC = sound.audioClip;
				break;
			case 4:
				ss.FourStepAC = sound.audioClip;
				break;
			
			case 5:
				
				ss.FiveStepAC = sound.audioClip;
				break;
			
			case 6:
				ss.StartVoiceover = sound.audioClip;
				break;
			
			case 7:
				ss.EndVoiceover = sound.audioClip;
				break;

			
			
		}
	
	}
	
	IEnumerator loadSound(string path, Function fe, int i)
	{

		WWW soundWWW = new WWW(path);
		yield return soundWWW;
		
        // 1 Narrate, 2 Chinese, 3 English, 4 Claw, 5 Howl, 6 MachineSound, 7 Song.
        // LoadRADOMResource passes 6, so its clip goes into MachineSound.
        switch (i)
        {
            case 1:
                fe.Narrate = soundWWW.audioClip;
                // Narrate and Song play one frame after being stored. They are read back through
                // ara.function, which is the Function that every caller passing 1 or 7 supplies.
                yield return 0;
                ButtonEvent.PlaySound(ara.function.Narrate, 1, 1, false);
                Debug.Log("00---->.>>>> is playing Narrate audio");
                break;
            case 2:
                fe.Chinese = soundWWW.audioClip;
                break;
            case 3:
                fe.English = soundWWW.audioClip;
                break;
            case 4:
                fe.Claw = soundWWW.audioClip;
                break;
            case 5:
                fe.Howl = soundWWW.audioClip;
                break;
            case 6:
                fe.MachineSound = soundWWW.audioClip;
                break;
            case 7:
                fe.Song = soundWWW.audioClip;
                yield return 0;
                ButtonEvent.PlaySound(ara.function.Song, 1, 1, true);

                break;
        }
		
	}
	
	
	void PlayAnimation(string animationName)
    {
		if(ara.MainModel)
		{
	        AnimationState state = ara.MainModel.animation[animationName];
	        if (state == null)
	        {
	            return;
	        }
	        // A clip that is already playing is not restarted; otherwise it fades in over 0.2
	        // seconds, stopping others on its layer, and then loops.
	        if (!ara.MainModel.animation.IsPlaying(animationName))
	        {
	            ara.MainModel.animation.CrossFade(animationName, 0.2f, PlayMode.StopSameLayer);
	            ara.MainModel.animation[animationName].wrapMode = WrapMode.Loop;
	        }
		}


    }
	void OnDisable()
	{
		// Clearing www keeps Update's teardown from unloading the same bundle a second time.
		if(www != null)
		{
			www.assetBundle.Unload(true);
			www.Dispose();
	        www = null;
		}
	}
	
	IEnumerator WaitSetA2ObjActive(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        while (ara.MainModel == null)
        {
            yield return 0;
        }
        ara.MainModel.transform.FindChild("A1").gameObject.SetActive(true);
    }
	
	IEnumerator WaitPlaySong(float time)
    {
        yield return new WaitForSeconds(time);
        if (ara.function.Song != null)
        {
            ButtonEvent.PlaySound(ara.function.Song, 1, 1, false);
        }
    }
	
	 IEnumerator WaitPlayStartVoiceover(float time)
    {
        yield return new WaitForSeconds(time);
        if (ara.stringStep.StartVoiceover != null)
        {
             ButtonEvent.PlaySound(ara.stringStep.StartVoiceover, 1, 1, false);
        }
    }
	
	IEnumerator WaitPlayOneStepAC(float time)
    {
        yield return new WaitForSeconds(time);
        if (ara.stringStep.OneStepAC != null)
        {
             ButtonEvent.PlaySound(ara.stringStep.OneStepAC, 1, 1, false);
        }
    }
	
	Transform find(string name, Transform trans)
    {
        foreach (Transform tran in trans)
        {
            if (tran.name == name)
            {
                return tran;
            }
            if (tran.childCount > 0)
            {
                return find(name, tran);
                
            }

        }
        return transform;
    }

}
