/*
 * Shows or hides the children of an image target as tracking changes, and tells the AR stage which
 * actor is in view. Start registers the handler with the TrackableBehaviour on the same object,
 * and the tracker then calls OnTrackableStateChanged, which routes to OnTrackingFound or
 * OnTrackingLost. Finding a target turns needShow on for the actor keyed by the trackable name and
 * makes it the current actor. Losing it turns needShow off, and SAI.Update polls that flag to load
 * or tear down the model.
 */
using UnityEngine;

public class MyTrackableEventHandler : MonoBehaviour,
                                       ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES

    private TrackableBehaviour mTrackableBehaviour;
	/// <summary>
	/// Holds the actor last picked up by OnTrackingFound; it keeps that value after tracking is
	/// lost, so OnTrackingLost can still clear needShow on it.
	/// </summary>
	ARActor actor;
    #endregion // PRIVATE_MEMBER_VARIABLES
    #region UNITY_MONOBEHAVIOUR_METHODS
	
    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // Without a TrackableBehaviour no handler is registered, so no tracking callback ever
        // arrives.
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }
    #endregion // UNITY_MONOBEHAVIOUR_METHODS
	
	#region PUBLIC_METHODS



    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // Any status other than these two counts as lost.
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
        // Passing true also collects components on inactive children, so hidden parts of the
        // target are switched as well.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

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

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
		// While the screen is locked, the actor, currentActor and FoundTarget are left as they
		// were.
		if(!ARStage.islockScreen)
		{
		    actor = ARStage.Actors[mTrackableBehaviour.TrackableName];
            if(actor!=null)
            {
                actor.needShow = true;
				ARStage.currentActor = actor;
            }
			
			StaticHelper.FoundTarget();
		}
    }

    private void OnTrackingLost()
    {
        if(actor!=null)
        {
            actor.needShow = false;
        }
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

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

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
		// MissTarget runs only when the remembered actor belongs to this trackable.
		if(actor!=null&&actor.name==mTrackableBehaviour.TrackableName)
		{
			StaticHelper.MissTarget();
		}
    }

	#endregion
}
