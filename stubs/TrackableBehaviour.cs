// Stand-in for the AR camera SDK, which is not rebuilt: the example and the tests report what the camera sees.
using System.Collections.Generic;
using UnityEngine;

public interface ITrackableEventHandler {
	void OnTrackableStateChanged (TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
}

public class TrackableBehaviour : MonoBehaviour {

	public enum Status { NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

	public string TrackableName;

	Status status;
	readonly List<ITrackableEventHandler> handlers = new();

	public void RegisterTrackableEventHandler (ITrackableEventHandler handler) {
		handlers.Add(handler);
	}

	// The camera's side: the marker now has this status.
	public void ReportStatus (Status newStatus) {
		Status previousStatus = status;
		status = newStatus;
		foreach (ITrackableEventHandler handler in handlers) handler.OnTrackableStateChanged(previousStatus, newStatus);
	}
}
