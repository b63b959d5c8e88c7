using UnityEngine;

/// <summary>
/// Copies the target's rotation each frame; a null target leaves the rotation alone.
/// </summary>
public class RotateMatch : MonoBehaviour {
	
	public GameObject rotateMatchTarget;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (this.rotateMatchTarget != null) {
			this.transform.rotation = this.rotateMatchTarget.transform.rotation;
		}
	}
}
