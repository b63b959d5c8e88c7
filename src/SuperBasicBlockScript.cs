using UnityEngine;


[ExecuteInEditMode]
public class SuperBasicBlockScript : MonoBehaviour {

	public bool lockedRotation;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (lockedRotation) {
			transform.rotation = Quaternion.identity;
		}
		if (!Application.isPlaying) {//showing intended location.
			// Snaps the local position to a 4-unit grid while editing.
			transform.localPosition = new Vector3(Mathf.RoundToInt(transform.localPosition.x / 4) * 4, Mathf.RoundToInt(transform.localPosition.y / 4) * 4, Mathf.RoundToInt(transform.localPosition.z / 4) * 4);
		}
	}
}
