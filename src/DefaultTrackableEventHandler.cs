/*
 * Registers with the TrackableBehaviour on the same object and shows or hides its children as
 * tracking changes. Detected, tracked and extended-tracked statuses enable every child renderer
 * and collider and set both this object's tracking flag and Menu.instance.tracking to true. Any
 * other status disables them and clears both flags.
 */
using UnityEngine;

public class DefaultTrackableEventHandler : MonoBehaviour,
                                         ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES
 
    private TrackableBehaviour mTrackableBehaviour;
	public bool tracking;    
 
	#endregion // PRIVATE_MEMBER_VARIABLES
 
	
	
    #region UNITY_MONOBEHAVIOUR_METHODS
    
    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // Without a TrackableBehaviour no handler is registered, so OnTrackableStateChanged is
        // never called and the children keep their current state.
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }
 
	#endregion // UNITY_MONOBEHAVIOUR_METHODS
 
 
 
	#region PUBLIC_METHODS
 
    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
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
        // Passing true includes inactive children, so parts under disabled objects are toggled
        // too.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

        // Enable rendering:
        foreach (Renderer component in rendererComponents)
            component.enabled = true;

        // Enable colliders:
        foreach (Collider component in colliderComponents)
            component.enabled = true;
		
		tracking = true;
		// Menu.instance must already be set when tracking changes, or this line throws.
		Menu.instance.tracking = true;
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
    }

	/// <summary>
	/// Mirrors OnTrackingFound, so lost targets are neither drawn nor hit by physics.
	/// </summary>
	private void OnTrackingLost()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

        // Disable rendering:
        foreach (Renderer component in rendererComponents)
            component.enabled = false;

        // Disable colliders:
        foreach (Collider component in colliderComponents)
            component.enabled = false;
       
		tracking = false;
		Menu.instance.tracking = false;
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
    }
    #endregion // PRIVATE_METHODS
}
