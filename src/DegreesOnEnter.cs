using UnityEngine;

// for each script on each level that affects gameplay
// level managers uses this script to allow the person programming to tell each level
// to do something when it is rotated up front
public class DegreesOnEnter : MonoBehaviour {
	/// <summary>
	/// Receives the spawned scene's index; does nothing by default.
	/// </summary>
	public virtual void OnEnter(int levelIndex) {
	}
}
