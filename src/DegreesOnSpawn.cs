using UnityEngine;

// for each script on each level that affects gameplay
// level managers uses this script to allow the person programming to tell each level
// to do something when it is spawned
public class DegreesOnSpawn : MonoBehaviour {
	/// <summary>
	/// Runs on every spawn, after any OnEnter hooks.
	/// </summary>
	public virtual void OnSpawn() {
	}
}
