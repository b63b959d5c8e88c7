using UnityEngine;
using System.Collections.Generic;

// this script is meant to help the user organize all the scenes
// so they are all in the right place and rotation
// DON'T LEAVE THIS SCRIPT IN THE SCENE AFTER TESTING, IT HAS Update() running in EDITOR
[ExecuteInEditMode]
public class DegreesLevelOrganizer : MonoBehaviour {
	
	public bool orderize = false;

	// place all level scenes in their correct spot in the world
	public bool organize = false;
	public bool organize2D = false;

	void Update() {
		if (Application.isPlaying) {
			// Disables itself in play mode so it never moves scenes at runtime.
			enabled = false;
			return;
		}
		if (orderize) {
			orderize = false;
			List<List<Transform>> scenes = new List<List<Transform>>();
			int n = transform.childCount;
			for (int i = 0; i < n; i++) {
				GameObject scene = transform.GetChild(i).gameObject;
				int quad = -1;
				int scenenum = -1;
				// Names need at least four characters: the first is the side, the fourth an
				// optional scene number.
				char[] nameChars = scene.name.ToCharArray(0,4);
				if (int.TryParse(nameChars[0].ToString(),out quad) == false) {
					Debug.LogError("First char in every Level Scene needs to be an int");
				}
				if (int.TryParse(nameChars[3].ToString(), out scenenum) == false) {
					scenenum = -1;
				}
				// A missing scene number becomes -1 then 0, sorting those scenes first.
				scenenum++;
				while (scenenum >= scenes.Count) {
					scenes.Add(new List<Transform>(4));
				}
				while (quad >= scenes[scenenum].Count) {
					scenes[scenenum].Add(null);
				}
				scenes[scenenum][quad] = scene.transform;
			}
			// Re-appends children by scene number then side, which is the order
			// DegreesLevelManager reads them in Awake.
			for (int j = 0; j < scenes.Count; j++) {
				for (int i = 0; i < scenes[j].Count; i++) {
					if (scenes[j][i] != null)
						scenes[j][i].SetAsLastSibling();
				}
			}
		} else if (organize) {
			organize = false;
			int n = transform.childCount;
			for (int i = 0; i < n; i++) {
				transform.GetChild(i).transform.localPosition = Vector3.zero;
				// Child i gets -90*i degrees, matching LevelIndexToEulerY for the runtime copies.
				transform.GetChild(i).transform.localRotation = Quaternion.Euler(0,-90*i,0);
			}
		} else if (organize2D) {
			organize2D = false;
			int n = transform.childCount;
			for (int i = 0; i < n; i++) {
				// Lays scenes side by side 180 units apart for flat editing.
				transform.GetChild(i).transform.localPosition = new Vector3(180*i, 0, 0);
				transform.GetChild(i).transform.localRotation = Quaternion.identity;
			}
		}
	}
}
