using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script that automatically adds its gameObject, if active, to camControllerOverride.followTargets, and places it at the inputed index.
/// </summary>
[RequireComponent(typeof(ControlTypeTargets))]
public class CameraInfluencer : MonoBehaviour
{
	/// The targetsController affected when Camnode is handling this object.
	[System.NonSerialized]
	public ControlTypeTargets targetsControl;
	/// The BAse CameraController that is being affected by the CameraInfluencer
	[Header ("Settings")]
	public CameraController camControllerOverride;
	public bool active = true;
	/// Index @ camControllerOverride.followTargets for this gameObject to be at.
	public int aimForIndex = 1;

	private void Awake() {

		if (this.tag == "MainCamera") {
			HQ.camInfluencer = this;
		}

		targetsControl = GetComponent<ControlTypeTargets> ();
	}

	private void Start() {
		if (camControllerOverride == null) {
			// In Start, every Awake has run, the MainCamera controller's too.
			camControllerOverride = HQ.camController;
		}
	}

	/// <summary>
	/// Sets if it is an influencer or not and where to place it in the influencer list.
	/// </summary>
	void Update ()
	{
		// Runs every frame, keeping this object at aimForIndex in followTargets or at the end if
		// the list is shorter.
		if (active) {
			if (aimForIndex < 0) {
				aimForIndex = 0;
			}
			if (!camControllerOverride.followTargets.Contains (gameObject)) {
				// If the place where it would go is there yet a list isn't that long, just put it there.
				if (camControllerOverride.followTargets.Count <= aimForIndex) {
					camControllerOverride.followTargets.Add (gameObject);
				} else {
					// Otherwise just insert it
					camControllerOverride.followTargets.Insert (aimForIndex, gameObject);
				}
			} else {
				int currentIndex = camControllerOverride.followTargets.IndexOf (gameObject);
				// If it is already in the list but its bigger and isn't the last element alreayd
				if (camControllerOverride.followTargets.Count <= aimForIndex && currentIndex != camControllerOverride.followTargets.Count - 1) {
					camControllerOverride.followTargets.Remove (gameObject);
					camControllerOverride.followTargets.Add (gameObject);
				} else if (camControllerOverride.followTargets.Count > aimForIndex && currentIndex != aimForIndex) {
					// After Remove, Count is still at least aimForIndex, so the Insert index stays
					// valid.
					camControllerOverride.followTargets.Remove (gameObject);
					camControllerOverride.followTargets.Insert (Mathf.Max (aimForIndex, 0), gameObject);
				}
			}
		} else {
			// Once deactivated will remove gameObject.
			if (camControllerOverride.followTargets.Contains (gameObject)) {
				// This only happens while the component is enabled. A disabled component's Update
				// never runs, so its entry stays in the list.
				camControllerOverride.followTargets.Remove (gameObject);
			}
		}
	}
}
