/*
 * Plays one looping clip per world face and scales each by how far that face points toward +z,
 * read from the level manager every frame; faces turned away get pitch and volume 0.
 */
using UnityEngine;

public class DegreesMusicManager : MonoBehaviour {
	public DegreesLevelManager levelManager;

	public AudioClip[] clips;
	public float[] clipVolumes;

	AudioSource[] auds;

	void Awake() {
		auds = new AudioSource[4];

		for (int i = 0; i < 4; i++) {
			auds[i] = gameObject.AddComponent<AudioSource>();
			auds[i].clip = clips[i];
			auds[i].pitch = 0;
			auds[i].Play();
			auds[i].loop = true;
		}
	}

	void Update() {
		for (int i = 0; i < 4; i ++) {
			float z = levelManager.GetWorldZ(i);
			if (z < 0) {
				auds[i].pitch = 0;
				auds[i].volume = 0;
			} else {
				auds[i].pitch = 1;
				// Example: z 0.5 with clip volume 0.8 gives 0.4.
				auds[i].volume = z * clipVolumes[i];
			}
		}
	}
}
