/*
 * Starts the AR scene and handles leaving it. Start adds ARStage and SetLoader, runs Global.init,
 * gives ARStage the ground object and asks for continuous autofocus, falling back to trigger
 * autofocus. Each frame, Escape clears the shared static registries, loads UIScene asynchronously
 * and raises a return flag chosen by UpdateThread.BookID; touches or clicks ask for focus again.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainThread : MonoBehaviour
{
    public UILabel StateLabel;
    public GameObject Ground;
    public static string DataBaseName;
    private bool AutoFocusIsOk;
    private Dictionary<string, string> Record = new Dictionary<string, string>();
    void Start()
    {
        // Copied before Global.init, which also reads UpdateThread.LoadingDataBaseName.
        DataBaseName = UpdateThread.LoadingDataBaseName;
        addComponents();		
        Global.init();   
        ARStage.Ground = Ground;          
        bool isSuccess = CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        		if(!isSuccess)
		{
			CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
		}
        // The log reports only the continuous-focus request, not the fallback.
        if (isSuccess)
        {
            Debug.Log("set auto focus success");
        }
        else
        {
            Debug.Log("set auto focus failed");
        }
    }
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // These statics outlive the scene, so they are cleared before UIScene loads to keep
            // stale actors and buttons out of the next AR session.
            ARStage.Actors.Clear();
            ARStage.hasTarget = false;
            ARStage.Billing.Clear();          
            SetLoader.currentDataSets.Clear();
            Global.Buttons.Clear();
            Global.Lockobj.Clear();
            ARStage.islockScreen = false;
            Application.LoadLevelAsync("UIScene");
            // Book "7" raises SaoQianReturn, "6" raises TiYanReturn, and any other book ArReturn.
            if (UpdateThread.BookID == "7")
            {
                GlobalBuffer.SaoQianReturn = true;
                Debug.Log("---------->");
            }
            else if (UpdateThread.BookID == "6")
            {
                GlobalBuffer.TiYanReturn = true;
            }
            else
            {
                GlobalBuffer.ArReturn = true;
                Debug.Log("***************>");
            }
        }
        SetCameraFocus();
    }

    private void addComponents()
    {
        this.gameObject.AddComponent<ARStage>();
        this.gameObject.AddComponent<SetLoader>();
        // Raises UpdateThread.NEEDUPDATE once the stage and loader components are in place.
        UpdateThread.NEEDUPDATE = true;
    }
    private void SetCameraFocus()
    {
        switch (Application.platform)
        {
            // Android and iPhone share this branch; focus is requested once per touch, in the
            // Began phase of the first touch.
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        AutoFocusIsOk = CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
                        if (!AutoFocusIsOk)
                        {
                            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
                        }
						Debug.Log("AutoFocusIsOk:............"+AutoFocusIsOk);
                    }
                }
                break;
            // On the Windows player a left mouse release stands in for a touch; other platforms
            // make no focus request here.
            case RuntimePlatform.WindowsPlayer:
                if (Input.GetMouseButtonUp(0))
                {
                    AutoFocusIsOk = CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
                    if (!AutoFocusIsOk)
                    {
                        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
                    }
					Debug.Log("AutoFocusIsOk:............"+AutoFocusIsOk);
                }
                break;
            default:
                break;
        }
    }
} 
