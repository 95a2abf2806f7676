/*
 * Concrete Unity components for the QCAR augmented-reality runtime. Most are empty subclasses of
 * the library's abstract behaviours; a few add start-up logic. MaskOutBehaviour swaps every
 * renderer material for the mask material. The TurnOff behaviours strip the rendering components
 * from placeholder objects. WireframeTrackableEventHandler shows or hides a trackable's child
 * renderers, colliders and wireframes as tracking is found or lost. Every start-up tweak here runs
 * only when QCARRuntimeUtilities.IsQCAREnabled() returns true, so without QCAR these objects keep
 * their scene setup.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;


[RequireComponent(typeof(QCARBehaviour))]
public class KeepAliveBehaviour : KeepAliveAbstractBehaviour
{
}
public class MarkerBehaviour : MarkerAbstractBehaviour
{
}

public class MaskOutBehaviour : MaskOutAbstractBehaviour
{
    #region UNITY_MONOBEHAVIOUR_METHODS
    void Start()
    {
        if (QCARRuntimeUtilities.IsQCAREnabled())
        {
            var count = GetComponent<Renderer>().materials.Length;
            // A single slot is set directly. Several slots need a whole array, because assigning
            // sharedMaterials replaces every slot at once; a renderer with 3 materials gets an
            // array of 3 references to maskMaterial.
            if (count == 1)
            {
                GetComponent<Renderer>().sharedMaterial = maskMaterial;
            }
            else
            {
                Material[] materialArray = new Material[count];
                for (int i = 0; i < count; i++)
                {
                    materialArray[i] = maskMaterial;
                }
                GetComponent<Renderer>().sharedMaterials = materialArray;
            }
        }
    }
    #endregion // UNITY_MONOBEHAVIOUR_METHODS
}
public class MultiTargetBehaviour : MultiTargetAbstractBehaviour
{
}
public class PropBehaviour : PropAbstractBehaviour
{
}

[RequireComponent(typeof(Camera))]
public class QCARBehaviour : QCARAbstractBehaviour
{
    #region PRIVATE_MEMBERS

    /// <summary>
    /// Private constructor that fills mAndroidUnityPlayer, a field of the abstract base, with a new
    /// AndroidUnityPlayer.
    /// </summary>
    private QCARBehaviour()
    {
        mAndroidUnityPlayer = new AndroidUnityPlayer();
    }

    #endregion PRIVATE_MEMBERS
}

[RequireComponent(typeof(Camera))]
public class SetBGCameraLayerBehaviour : SetBGCameraLayerAbstractBehaviour
{
}
public class SmartTerrainBehaviour : SmartTerrainAbstractBehaviour
{
}
public class SurfaceBehaviour : SurfaceAbstractBehaviour
{
}
public class TextRecoBehaviour : TextRecoAbstractBehaviour
{
}

public class TurnOffBehaviour : TurnOffAbstractBehaviour
{
    #region UNITY_MONOBEHAVIOUR_METHODS
    void Awake()
    {
        // Removing the MeshRenderer and MeshFilter stops the object being drawn; with QCAR
        // disabled both stay, so the placeholder remains visible.
        if (QCARRuntimeUtilities.IsQCAREnabled())
        {
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            Destroy(meshRenderer);
            MeshFilter meshFilter = GetComponent<MeshFilter>();
            Destroy(meshFilter);
        }
    }
    #endregion // UNITY_MONOBEHAVIOUR_METHODS
}

public class TurnOffWordBehaviour : MonoBehaviour
{
    #region UNITY_MONOBEHAVIOUR_METHODS
    void Awake()
    {
        if (QCARRuntimeUtilities.IsQCAREnabled())
        {
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            Destroy(meshRenderer);
            // The Text child is optional and is destroyed only when a child with that name exists.
            Transform word = transform.FindChild("Text");
            if (word != null)
            {
                Destroy(word.gameObject);
            }
        }
    }
    #endregion // UNITY_MONOBEHAVIOUR_METHODS
}
public class UserDefinedTargetBuildingBehaviour : UserDefinedTargetBuildingAbstractBehaviour
{
}
public class VirtualButtonBehaviour : VirtualButtonAbstractBehaviour
{
}

[RequireComponent(typeof(Camera))]
public class WebCamBehaviour : WebCamAbstractBehaviour
{
}

/// <summary>
/// Registers itself with the TrackableBehaviour on the same object and switches child components on
/// or off as the tracking status changes.
/// </summary>
public class WireframeTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES
    
    private TrackableBehaviour mTrackableBehaviour;
    
    #endregion // PRIVATE_MEMBER_VARIABLES
    
    #region UNITY_MONOBEHAVIOUR_METHODS
    
    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // Without a TrackableBehaviour on this object nothing is registered, so the state-change
        // callback is never hooked up.
        if (mTrackableBehaviour)
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
    }
    
    #endregion // UNITY_MONOBEHAVIOUR_METHODS

    #region PUBLIC_METHODS
    
    /// <summary>
    ///     Implementation of the ITrackableEventHandler function called when the
    ///     tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // Only DETECTED and TRACKED count as found; every other status, whatever the previous one
        // was, hides the content.
        if (newStatus == TrackableBehaviour.Status.DETECTED || 
            newStatus == TrackableBehaviour.Status.TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }

    #endregion // PUBLIC_METHODS

    #region PRIVATE_METHODS
    
    private void OnTrackingFound()
    {
        // Passing true also collects components on inactive children, so objects that are
        // deactivated in the hierarchy get toggled as well.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
        WireframeBehaviour[] wireframeBehaviourComponents = GetComponentsInChildren<WireframeBehaviour>(true);
        
        // Enable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = true;
        }
        
        // Enable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = true;
        }
        
        // Enable wireframe:
        foreach (WireframeBehaviour component in wireframeBehaviourComponents)
        {
            component.enabled = true;
        }

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
    }


    private void OnTrackingLost()
    {
        // Mirrors OnTrackingFound with enabled set to false; the two methods must handle the same
        // three component types to keep show and hide symmetric.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
        WireframeBehaviour[] wireframeBehaviourComponents = GetComponentsInChildren<WireframeBehaviour>(true);
        
        // Disable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }
        
        // Disable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = false;
        }
        
        // Disable wireframe:
        foreach (WireframeBehaviour component in wireframeBehaviourComponents)
        {
            component.enabled = false;
        }

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
    }
    
    #endregion // PRIVATE_METHODS
}
public class WordBehaviour : WordAbstractBehaviour
{
}
