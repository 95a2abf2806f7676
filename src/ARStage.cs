/*
 * Runs the AR stage for one active actor: ARActor and its helper classes hold per-model settings,
 * audio and tap-to-action mappings, and ARStage routes touch gestures by the actor's interaction
 * mode. addActorToStage makes an actor the shared static MainActor and shows its buttons, and
 * delActorFromStage clears it, hides all buttons and resets the step counter. Taps lead to a
 * walk-to-point or body-part animation, a step in a button sequence of up to five, a scene-part
 * animation on a child object, or a single box action. Pinch and drag scale and spin the model in
 * AND mode. Update moves walking animals and, in STRING mode, advances the step sequence once each
 * clip ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/**
 * 演员
 * */
public class ARActor
{
    public string name;
    public int id;
    public string path;
    public string otherName;
    public bool AutoPlay;
    /// <summary>
    /// Number of steps in the STRING sequence, from 1 to 5; when the clip of this step ends, the
    /// end voiceover plays and the Reset button is shown instead of the next step being offered.
    /// </summary>
    public int stateAllNum;
    public INTERACT interact = INTERACT.AND;
    public KIND kind = KIND.OTHEROBJECT;
    public ACTOR_TYPE type;
    public bool hasHowlAudio;
    public bool hasClawAudio;
    public string mainModelName;
    public GameObject MainModel;
    /// <summary>
    /// Units per second passed to MoveTowards; at 35 and 60 frames per second the model moves about
    /// 0.58 units per frame.
    /// </summary>
    public float WALK_SPEED = 35f;
    /// <summary>
    /// Names used as keys into Global.Buttons; showButtons activates each of them when this actor
    /// takes the stage.
    /// </summary>
    public ArrayList buttons;
    /// <summary>
    /// Read by InteractAND to turn a tapped body part into an animation and sound.
    /// </summary>
    public BetterList<FingerEvent> fingerEvents = new BetterList<FingerEvent>();
    /// <summary>
    /// Read by InteractOTHER to turn a tapped scene part into an animation on a child object.
    /// </summary>
    public BetterList<ScenenStepFinerEvent> stepFingerEvents = new BetterList<ScenenStepFinerEvent>();
    public ACTION acting;
    public ScenenStateStep step;
    /// <summary>
    /// Name of the descendant whose child "texiao" is shown when the STRING sequence starts.
    /// </summary>
    public string ParticleName;
    public bool needShow;
    public Function function;
    public StringStep stringStep;
    public string andClassName;
    /// <summary>
    /// When true, the "one step" reset event plays A1R and brings the A1 button back.
    /// </summary>
    public bool isResetAni;
   
    /// <summary>
    /// Creates the button list and the two audio holders; the finger event lists get theirs from
    /// their field initializers.
    /// </summary>
    public ARActor()
    {
        buttons = new ArrayList();
        function = new Function();
        stringStep = new StringStep();
    }
    
}
//其他参数
public class ActorClassSet
{
    public string[] className;
  
    public string ClassName;
    public BetterList<string> values;
    public BetterList<ValueType> valueTypes;
    public BetterList<string> valueNames;

    public ActorClassSet()
    {
        values = new BetterList<string>();
        valueTypes = new BetterList<ValueType>();
        valueNames = new BetterList<string>();
    }
}
/// <summary>
/// Audio clips for an actor; InteractRADOM plays MachineSound.
/// </summary>
public class Function
{
    public AudioClip Narrate;
    public AudioClip Chinese;
    public AudioClip English;
    public AudioClip Claw;
    public AudioClip   Howl;
    public AudioClip MachineSound;
    public AudioClip  Song;
}
/// <summary>
/// Narration for the STRING sequence: TwoStepAC to FiveStepAC play, when not null, as steps 2 to 5
/// are offered, and EndVoiceover plays when the last step ends.
/// </summary>
public class StringStep
{
    public AudioClip StartVoiceover;
    public AudioClip OneStepAC;
    public AudioClip OneMechanicsAC;
    public AudioClip TwoStepAC;
    public AudioClip TwoMechanicsAC;
    public AudioClip ThreeStepAC;
    public AudioClip ThreeMechanicsAC;
    public AudioClip FourStepAC;
    public AudioClip FourMechanicsAC;
    public AudioClip FiveStepAC;
    public AudioClip EndVoiceover;
}
/// <summary>
/// Maps tapped body parts to a clip named after action's enum name, with sound played alongside
/// when set.
/// </summary>
public class FingerEvent
{
    public FingerType type;
    public PartOfBody[] parts;
    public ACTION action;
    public AudioClip sound; 
    public string soundName;
}
/// <summary>
/// Maps tapped scene parts to a clip named after step on the child objName; with resetAni, the same
/// name with suffix R plays five seconds later.
/// </summary>
public class ScenenStepFinerEvent
{
    public FingerType type;
    public PartOfScene[] parts;
    public ScenenStateStep step;
    public AudioClip stepSound;
    public string objName;
    public string stepSoundName;
    public bool resetAni;
    public string currentParticleName;
    public string backParticleName;
}
/**
 * 场景控制器
 * */
public class ARStage : MonoBehaviour
{
    /// <summary>
    /// Set to TOUCH on each tap that OnTap accepts.
    /// </summary>
    public static FingerType fingerType;
    public static GameObject Ground;
    public static ArrayList Billing = new ArrayList();
    public static int ActorCount = 0;
    
    public static ArrayList ActorTargetBuffer = new ArrayList();
    
    /// <summary>
    /// Actors by name; InteractAND looks them up by the name of the tapped object's ancestor just
    /// below ROOT and InteractOTHER by currentActor.name, so keys must match those names or the
    /// lookup throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, ARActor> Actors = new Dictionary<string, ARActor>();
   
    
    /// <summary>
    /// Set by addActorToStage and cleared by delActorFromStage; Update, OnTap, OnPinch and OnDrag
    /// do nothing while it is null.
    /// </summary>
    public static ARActor MainActor;
    public static ARActor currentActor;
    public static bool allowTouch = true;
    /// <summary>
    /// True while an animal walks toward targetPoint; cleared on arrival, on a tap that is not on
    /// the ground, and when the tracked target is lost.
    /// </summary>
    public static bool hasTarget = false;
    private Vector3 targetPoint;
    /// <summary>
    /// STRING step counter from 0 to 5: 0 means no step has started, n means clip An is the latest
    /// started.
    /// </summary>
    public static int state = 0;
    /// <summary>
    /// Scale added per unit of pinch delta; a delta of 20 adds 0.14 to each axis.
    /// </summary>
    public float pinchScaleFactor = 0.007f;
    /// <summary>
    /// Degrees of Y rotation per unit of horizontal drag, applied with a negative sign.
    /// </summary>
    private float RotationNum = 0.1f;
    public static float Distance;
    public static bool islockScreen;
   
    private bool pinching;
    /// <summary>
    /// Set on pinch start and cleared when the pinch leaves the Started and Updated phases, so
    /// scaling follows only a pinch this component saw begin.
    /// </summary>
    private bool Pinching
    {
        get { return pinching; }
        set
        {
            if (pinching != value)
            {
                pinching = value;
            }                  
        }
    }

    private bool rotating;
    private bool Rotating
    {
        get { return rotating; }
        set
        {
            if (rotating != value)
            {
                rotating = value;
            }
        }
    }
   
    /// <summary>
    /// Set when a STRING step starts and cleared once InteractSTRINGupdate has handled the end of
    /// that clip, so each step advances the sequence at most once.
    /// </summary>
    private bool reback = false;
    private Transform currentParticle = null;
    private Transform backParticle = null;
    /// <summary>
    /// Found when step A1 starts; its child texiao is shown then and hidden when a one-step
    /// sequence ends.
    /// </summary>
    private Transform teXiaoParticle = null;
    Transform texiao;
    void Start()
    {

        // The three subscriptions here are removed in OnDestroy, so the static events keep no
        // reference to a destroyed stage.
        StaticHelper.missTargetEvent += StaticHelper_missTargetEvent;
        StaticHelper.foundTargetEvent += StaticHelper_foundTargetEvent;
        StaticHelper.stringResetOneEvent += ResetOneEvent;

    }
    void StaticHelper_foundTargetEvent()
    {
         
    }

    void StaticHelper_missTargetEvent()
    {
        // Stops the walk loop in InteractANDupdate where the model stands.
        hasTarget = false;
    }
    void OnDestroy()
    {
        StaticHelper.missTargetEvent -= StaticHelper_missTargetEvent;
        StaticHelper.foundTargetEvent -= StaticHelper_foundTargetEvent;
        StaticHelper.stringResetOneEvent -= ResetOneEvent;
    }
    /// <summary>
    /// “一步”按钮被点击后，演员返回事件
    /// </summary>
    private void ResetOneEvent()
    {
        // Plays the reverse clip A1R on the main model and, after half a second, reactivates child
        // A1 so that button can be tapped again.
        if (MainActor.isResetAni)
        {
            MainActor.MainModel.transform.animation.Play("A1R");
            StartCoroutine(WaitObjSetActive(0.5f, "A1", true));
        }
    }
    void Update()
    {
        // Only the AND and STRING modes have per-frame work.
        if (MainActor != null)
        {
            if (MainActor.interact == INTERACT.AND)
            {
                InteractANDupdate();
            }
            if (MainActor.interact == INTERACT.STRING)
            {
                InteractSTRINGupdate();
            }
        }
    }
    public void UpdateContent()
    {
    }

   
    private void InteractANDupdate()
    {
        
        if (MainActor.kind == KIND.ANIMAL && hasTarget)
        {
            // The arrival test runs before the move, so STANDBY starts on the frame after
            // MoveTowards lands on targetPoint; MoveTowards never overshoots, so exact equality is
            // reached.
            if (MainActor.MainModel.transform.position == targetPoint)
            {
                hasTarget = false;
                MainActor.MainModel.animation.Play("STANDBY");
            }
            MainActor.MainModel.transform.position = Vector3.MoveTowards(MainActor.MainModel.transform.position, targetPoint, Time.deltaTime * MainActor.WALK_SPEED);

        }
    }
    /// <summary>
    /// 可以由5个依次执行的动画组成
    /// </summary>
    private void InteractSTRINGupdate()
    {
        // Case n waits until clip An, started by InteractSTRING, is no longer playing. With
        // stateAllNum 3: tapping A1 sets state 1, when A1 ends A2 reappears after 0.5 s and
        // TwoStepAC plays; A2 and A3 go the same way, and when A3 ends in state 3 the end
        // voiceover plays and Reset is shown.
        switch (state)
        {
            case 1:
                if (reback && !MainActor.MainModel.animation.IsPlaying("A1"))
                {
                    if (MainActor.stateAllNum ==1)
                    {
                        ButtonEvent.PlaySound(MainActor.stringStep.EndVoiceover);
                        // The particle effect shown when A1 started is hidden only on this
                        // one-step ending.
                        teXiaoParticle.FindChild("texiao").gameObject.SetActive(false);
                        Global.ResetBtn["Reset"].SetActive(true);
                    }
                    else
                    {
                        StartCoroutine(WaitObjSetActive(0.5f, "A2", true));
                        if (MainActor.stringStep.TwoStepAC != null)
                        {
                            ButtonEvent.PlaySound(MainActor.stringStep.TwoStepAC);
                        }
                    }                 
                    reback = false;
                }
                break;
            case 2:
                 if (reback && !MainActor.MainModel.animation.IsPlaying("A2"))
                 {
                     if (MainActor.stateAllNum == 2)
                     {
                         ButtonEvent.PlaySound(MainActor.stringStep.EndVoiceover);
                         Global.ResetBtn["Reset"].SetActive(true);
                     }
                     else
                     {
                         StartCoroutine(WaitObjSetActive(0.5f, "A3", true));
                         if (MainActor.stringStep.ThreeStepAC != null)
                         {
                             ButtonEvent.PlaySound(MainActor.stringStep.ThreeStepAC);
                         }
                     }                   
                     reback = false;
                }
                break;
            case 3:
                if (reback && !MainActor.MainModel.animation.IsPlaying("A3"))
                {
                    if (MainActor.stateAllNum == 3)
                    {
                        ButtonEvent.PlaySound(MainActor.stringStep.EndVoiceover);
                        Global.ResetBtn["Reset"].SetActive(true);
                    }
                    else
                    {
                        StartCoroutine(WaitObjSetActive(0.5f, "A4", true));
                        if (MainActor.stringStep.FourStepAC != null)
                        {
                            ButtonEvent.PlaySound(MainActor.stringStep.FourStepAC);
                        }
                    }                 
                    reback = false;
                }
                break;
            case 4:
                if (reback && !MainActor.MainModel.animation.IsPlaying("A4"))
                {
                    if (MainActor.stateAllNum == 4)
                    {
                        ButtonEvent.PlaySound(MainActor.stringStep.EndVoiceover);
                        Global.ResetBtn["Reset"].SetActive(true);
                    }
                    else
                    {
                        StartCoroutine(WaitObjSetActive(0.5f, "A5", true));
                        if (MainActor.stringStep.FiveStepAC != null)
                        {
                            ButtonEvent.PlaySound(MainActor.stringStep.FiveStepAC);
                        }
                    }                 
                    reback = false;
                }
                break;
            // With no A6, state 5 offers no further step and only ends the sequence when
            // stateAllNum is 5.
            case 5:
                if (reback && !MainActor.MainModel.animation.IsPlaying("A5"))
                {
                    if (MainActor.stateAllNum == 5)
                    {
                        ButtonEvent.PlaySound(MainActor.stringStep.EndVoiceover);
                        Global.ResetBtn["Reset"].SetActive(true);
                    }                  
                    reback = false;
                }
                break;
            default:
                break;
        }
     
    }
       /// <summary>
       /// Returns true only once the clip has stopped and reached its end, normalizedTime &gt;= 1.
       /// </summary>
       bool AnimationFinished(string animationName)
    {
        return (!(MainActor.MainModel.animation.IsPlaying(animationName)) 
            && (MainActor.MainModel.animation[animationName].normalizedTime >= 1.0f));
    }
    /**
     * 增加演员到发布舞台
     * */
    public static void addActorToStage(ARActor ara)
    {
      
        // The new actor becomes MainActor and its listed buttons are activated; for ALONE actors
        // the Lock object is hidden, and delActorFromStage shows it again.
        MainActor = ara;
        showButtons();
        if (MainActor.interact == INTERACT.ALONE)
        {
            Global.Lockobj["Lock"].SetActive(false);
        }
    }
    
    /**
     * 从发布舞台移除演员
     * */
    public static void delActorFromStage(ARActor ara)
    {
       
        // Hides every registered button, not only this actor's, and resets state so a new STRING
        // sequence starts again at A1.
        MainActor = null;
        hideButtons();
        state = 0;
        Global.Lockobj["Lock"].SetActive(true);
      
    }
     /**
     * 在发布舞台显示演员按钮
     * */
    private static void showButtons()
    {
        int index = 0;
        // Each name must be a key in Global.Buttons, or the lookup throws KeyNotFoundException.
        foreach (string buttonEvent in MainActor.buttons)
        {
            Debug.Log("single bt ============" + buttonEvent);
            Global.Buttons[buttonEvent].SetActive(true);
            index++;   
        }
    }
    /**
    * 从发布舞台隐藏演员按钮
    * */
    private static void hideButtons()
    {
        foreach (GameObject button in Global.Buttons.Values)
        {
            button.SetActive(false);
        }
    }
   
    /**
     * 点击事件
     * **/
    public void OnTap(TapGesture gesture)
    {

        Debug.Log("-------------->>>88888888888888"+allowTouch);
        // Taps are handled only when they hit a selectable object and an actor is staged.
        if (allowTouch)
        {
            fingerType = FingerType.TOUCH;
            if (gesture.Selection != null && MainActor != null)
            {

                if (MainActor.interact == INTERACT.AND)
                {
                    InteractAND(gesture);
                }
                if (MainActor.interact == INTERACT.STRING)
                {

                    InteractSTRING(gesture);
                }
                if (MainActor.interact == INTERACT.OTHER)
                {

                    InteractOTHER(gesture);
                }
                if (MainActor.interact == INTERACT.RADOM)
                {

                    InteractRADOM(gesture);
                }
            }
        }
       // allowTouch is set back to true after every tap, so clearing it elsewhere blocks input
       // only until the next tap arrives here.
       allowTouch=true;
    }

    private void InteractAND(TapGesture gesture)
    {
       if (gesture.Selection.name == Ground.name)
        {
            if (MainActor != null)
            {
                if (MainActor.kind == KIND.ANIMAL)
                {
                    // The hit point is projected onto y = 0 so the model walks on the ground
                    // plane; a hit at (2, 0.3, 5) gives the target (2, 0, 5).
                    targetPoint = new Vector3(gesture.Hit.point.x, 0f, gesture.Hit.point.z);
                    MainActor.MainModel.transform.LookAt(targetPoint, Vector3.up);
                    hasTarget = true;
                    // Blends into WALK over 0.2 s, stopping other clips, and loops it until
                    // InteractANDupdate sees arrival.
                    MainActor.MainModel.animation.CrossFade("WALK", 0.2f, PlayMode.StopAll);
                    MainActor.MainModel.animation["WALK"].wrapMode = WrapMode.Loop;

                }
            }
        }
        else
        {
            hasTarget = false;
            PartOfBody bodypart = getPartName(gesture.Selection.name);
            // The actor is found by the tapped object's ancestor just below ROOT, so the tapped
            // actor need not be MainActor.
            ARActor ae = Actors[findRootName(gesture.Selection.transform)];
            if (bodypart != PartOfBody.NULL)
            {
                // Every matching event plays its clip in order, so when several match, the clip of
                // the last one is the one left playing.
                foreach (FingerEvent fe in ae.fingerEvents)
                {
                    foreach (PartOfBody p in fe.parts)
                    {
                        if (p == bodypart)
                        {

                            ae.acting = fe.action;
                            ae.MainModel.animation.Play(fe.action.ToString());
                            if (fe.sound != null)
                            {
                                ButtonEvent.PlaySound(fe.sound);
                            }

                        }
                    }
                }

            }
        }
    }

    private void InteractSTRING(TapGesture gesture)
    {


        // Each branch needs state to equal the step before it, so taps out of order are ignored;
        // one tap names one object, so at most one step starts.
        if (gesture.Selection.name == "A1" && state == 0)
        {
            // A1 plays at half speed on the child named after the actor, not on the main model's
            // own animation component.
            teXiaoParticle = FindARStage(MainActor.ParticleName, MainActor.MainModel.transform);
            MainActor.MainModel.transform.FindChild(MainActor.name).animation["A1"].speed = 0.5f;
            MainActor.MainModel.transform.FindChild(MainActor.name).animation.Play("A1");
            // Hides the tapped step button after one second so it cannot be started again while
            // its clip runs.
            StartCoroutine(WaitObjSetActive(1.0f, "A1", false));
            teXiaoParticle.FindChild("texiao").gameObject.SetActive(true);
            reback = true;
            state++;
        }
        if (gesture.Selection.name == "A2" && state == 1)
        {
            MainActor.MainModel.animation.Play("A2");
            StartCoroutine(WaitObjSetActive(1.0f, "A2", false));
            reback = true;
            state++;
        }
        if (gesture.Selection.name == "A3" && state == 2)
        {
            MainActor.MainModel.animation.Play("A3");
            StartCoroutine(WaitObjSetActive(1.0f, "A3", false));         
            reback = true;
            state++;
        }
        if (gesture.Selection.name == "A4" && state == 3)
        {
            MainActor.MainModel.animation.Play("A4");
            StartCoroutine(WaitObjSetActive(1.0f, "A4", false));
            reback = true;
            state++;
        }
        if (gesture.Selection.name == "A5" && state == 4)
        {
            MainActor.MainModel.animation.Play("A5");
            StartCoroutine(WaitObjSetActive(1.0f, "A5", false));
            reback = true;
            state++;
        }

    }
    private void InteractOTHER(TapGesture gesture)
    {
        PartOfScene sp = getScenePart(gesture.Selection.name);
        // The actor comes from currentActor rather than from the tapped object, so currentActor
        // must be set and present in Actors.
        ARActor ae = Actors[currentActor.name];
        if (sp != PartOfScene.NULL)
        {
            foreach (ScenenStepFinerEvent sfe in ae.stepFingerEvents)
            {
                foreach (PartOfScene p in sfe.parts)
                {
                    if (sp == p)
                    {
                       
                        ae.step = sfe.step;
                        Transform residueObj = ae.MainModel.transform.FindChild(sfe.objName);
                        String step = sfe.step.ToString();
                        residueObj.animation.Play(step);
                        if (sfe.resetAni)
                        {
                            // After five seconds the clip with suffix R plays, if that clip exists
                            // and is not already playing.
                            StartCoroutine(WaitPlayResetAnimation(5,residueObj, step));
                        }
                        if (sfe.stepSound != null)
                        {
                            ButtonEvent.PlaySound(sfe.stepSound);
                        }
                    }
                }
            }

        }
    }
    private void InteractRADOM(TapGesture gesture)
    {
        // Taps while Action is playing are ignored, so the clip and sound are not restarted.
        if (gesture.Selection.name == "box" && !MainActor.MainModel.animation.IsPlaying("Action"))
        {
            MainActor.MainModel.animation.Play("Action");
            ButtonEvent.PlaySound(MainActor.function.MachineSound);
        }
    }
    

    /// <summary>
    /// 查找
    /// </summary>
    /// <param name="name">名稱</param>
    /// <param name="trans">查找根物件</param>
    /// <returns></returns>
    private Transform find(string name, Transform trans)
    { 
     
        // Returns this component's transform, not null, when the loop returns nothing.
        foreach (Transform item in trans)
        {    
            if (item.name == name)
            {                
                return item.transform;          
            }          
            if (item.childCount>0)
            {                
                return find(name, item); 
                        
            }    
                   
        }
        return this.transform;
    }
    
    private void OnPinch(PinchGesture gesture)
    {
        if (allowTouch&& !islockScreen && MainActor != null)
        {
            if (MainActor.interact == INTERACT.AND)
            {
                if (gesture.Phase == ContinuousGesturePhase.Started)
                {
                    Pinching = true;
                }
                else if (gesture.Phase == ContinuousGesturePhase.Updated)
                {
                    if (Pinching)
                    {
                        // Scale is pulled back into 0.5 to 4.5 before the new delta is added, so
                        // one update can leave it slightly outside and the next update corrects
                        // it.
                        if (MainActor.MainModel.transform.localScale.x <= 0.5f) //默认大小-2倍位数
                        {
                            MainActor.MainModel.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        }
                        if (MainActor.MainModel.transform.localScale.x >= 4.5f)//默认大小+2倍位数
                        {
                            MainActor.MainModel.transform.localScale = new Vector3(4.5f, 4.5f, 4.5f);
                        }
                        if (MainActor.MainModel.transform.localScale.x >= 0.5f)
                        {
                            if (MainActor.MainModel.transform.localScale.x <= 4.5f)//默认大小+2倍位数
                            {
                                // A negative pinch delta shrinks the model by the same rule.
                                MainActor.MainModel.transform.localScale += gesture.Delta * pinchScaleFactor * Vector3.one;


                            }
                        }

                    }
                }
                else
                {
                    if (Pinching)
                    {
                        Pinching = false;
                    }
                }
            }
        }
    }

    private void OnDrag(DragGesture gesture)
    {
        if (allowTouch)
        {
            if (MainActor != null)
            {
                if (MainActor.interact == INTERACT.AND)
                {
                    if (gesture.Phase == ContinuousGesturePhase.Started)
                    {
                        Rotating = true;
                    }
                    else if (gesture.Phase == ContinuousGesturePhase.Updated)
                    {
                        if (Rotating)
                        {
                            // A horizontal drag delta of 50 turns the model by -5 degrees about
                            // its local Y axis.
                            MainActor.MainModel.transform.Rotate(0, gesture.DeltaMove.x * -RotationNum, 0);
                        }
                    }
                    else
                    {
                        if (Rotating)
                        {
                            Rotating = false;
                        }
                    }
                }
            }
         
        }
    }
    /// <summary>
    /// MainActor is read when the wait ends, so the child is toggled on whichever actor is staged
    /// at that moment.
    /// </summary>
    IEnumerator WaitObjSetActive(float waitTime, string objName, bool active)
    {
        yield return new WaitForSeconds(waitTime);
        MainActor.MainModel.transform.FindChild(objName).gameObject.SetActive(active);
      
    }
    /// <summary>
    /// Waits one frame, then caches the texiao child of the named descendant of the main model.
    /// </summary>
    IEnumerator WaitObjSetActive(string objName)
    {
        yield return 0;
        texiao=FindARStage(objName,MainActor.MainModel.transform).FindChild("texiao");
    }
    IEnumerator WaitPlayResetAnimation(float time,Transform obj,string aniName){
        yield return new WaitForSeconds(time);
        // Reset clips are named after the step clip with R appended, such as A2 and A2R.
        String resetName = aniName + "R";
        if (obj.animation[resetName] != null && !obj.animation.IsPlaying(resetName))
        {
            obj.animation.Play(aniName + "R");
        }   
   }
    /// <summary>
    /// For a hit on ROOT/Lion/Body/tr_head it walks up and returns "Lion"; with no ROOT ancestor it
    /// returns the topmost object's name.
    /// </summary>
    private string findRootName(Transform trans)
    {

        while (trans.parent != null)
        {
            if (trans.parent.name != "ROOT")
            {
                trans = trans.parent.transform;
            }
            else
            {
                return trans.name;
            }
        }
        return trans.name;
    }
    private PartOfBody getPartName(string pname)
    {
        // Substring tests run in order head, tail, butt, body, so the first part found in the name
        // wins.
        if (pname.Contains("tr_head"))
        {
            return PartOfBody.HEAD;
        }
        else if (pname.Contains("tr_tail"))
        {
            return PartOfBody.TAIL;
        }
        else if (pname.Contains("tr_butt"))
        {
            return PartOfBody.BUTT;
        }
        else if (pname.Contains("tr_body"))
        {
            return PartOfBody.BODY;
        }
        else
        {
            return PartOfBody.NULL;
        }
    }
    private PartOfScene getScenePart(string step)
    {
       
        // Substring match in order one to five; "btn_three" gives THREE and a name with none of
        // them gives NULL.
        if (step.Contains("one"))
        {
            return PartOfScene.ONE;
        }
        else if (step.Contains("two"))
        {
            return PartOfScene.TWO;
        }
        else if (step.Contains("three"))
        {
            return PartOfScene.THREE;
        }
        else if (step.Contains("four"))
        {
            return PartOfScene.FOUR;
        }
        else if (step.Contains("five"))
        {
            return PartOfScene.FIVE;
        }
        else
        {
            return PartOfScene.NULL;
        }
        
    }
    /// <summary>
    /// 查找
    /// </summary>
    /// <param name="name">名稱</param>
    /// <param name="trans">查找根物件</param>
    /// <returns></returns>
    private Transform FindARStage(string name, Transform trans)
    {

        // Depth-first search by exact name; this.transform is the not-found value, so a miss in
        // one branch moves on to the next sibling, and callers must compare with this.transform
        // rather than null.
        foreach (Transform item in trans)
        {
            if (item.name == name)
            {
                return item.transform;
            }
            if (item.childCount > 0)
            {
                Transform found = FindARStage(name, item);
                if (found != this.transform)
                {
                    return found;
                }
            }

        }
        return this.transform;
    }
   
}
