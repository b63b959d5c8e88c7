/*
 * Manages one AudioSource per child and remembers each child's starting volume as its maximum.
 * Fades are flags handled in Update: fading out lowers each volume by fadeOutVolumePerSecond of
 * its maximum per second until all reach zero, and fading in raises them back to their maxima. At
 * the default 0.25, a full fade takes 4 seconds. The fade out runs first and cancels any fade in.
 */
using UnityEngine;


public class SoundmakerScript : MonoBehaviour {
	private AudioSource[] sounds;
	private float[] soundMaxVolumes;

	public float fadeInVolumePerSecond = 0.25f;
	public float fadeOutVolumePerSecond = 0.25f;
	
	private bool fadingIn, fadingOut;

	// Use this for initialization
	void Awake () {
		int childrenCount = this.transform.childCount;
		sounds = new AudioSource[childrenCount];
		soundMaxVolumes = new float[childrenCount];
		int soundIndex = 0;
		foreach (Transform child in transform) {
			sounds[soundIndex] = child.GetComponent<AudioSource>();
			soundMaxVolumes[soundIndex] = sounds[soundIndex].volume;
			++soundIndex;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (fadingOut) {
			fadingOut = false;
			// Every frame of a fade out clears fadingIn, so a FadeInAll requested during a fade
			// out is dropped.
			fadingIn = false;
			for (int soundIndex = 0; soundIndex < sounds.Length; ++soundIndex) {
				sounds[soundIndex].volume -= fadeOutVolumePerSecond * Time.deltaTime * soundMaxVolumes[soundIndex];
				if (sounds[soundIndex].volume > 0) {
					fadingOut = true;
				} else {
					sounds[soundIndex].volume = 0;
				}
			}
		}

		if (fadingIn) {
			fadingIn = false;
			for (int soundIndex = 0; soundIndex < sounds.Length; ++soundIndex) {
				sounds[soundIndex].volume += fadeInVolumePerSecond * Time.deltaTime * soundMaxVolumes[soundIndex];
				if (sounds[soundIndex].volume < soundMaxVolumes[soundIndex]) {
					fadingIn = true;
				} else {
					sounds[soundIndex].volume = soundMaxVolumes[soundIndex];
				}
			}
		}
	}

	public void PlayRandom() {
		this.sounds[Random.Range(0, this.sounds.Length)].Play();
	}

	public void PlayAll() {
		foreach (AudioSource sound in this.sounds) {
			sound.Play();
		}
	}

	public void FadeOutAll() {
		this.fadingOut = true;
	}

	public void FadeInAll() {
		this.fadingIn = true;
	}

	public void SilenceAll() {
		foreach (AudioSource sound in this.sounds) {
			sound.volume = 0;
		}
		// Only a fade in is stopped, and a running fade out ends on the next frame because every
		// volume is already zero.
		this.fadingIn = false;
	}

	public void StopAll() {
		foreach (AudioSource sound in this.sounds) {
			sound.Stop();
		}
	}

	public AudioSource GetAudioSource(string name) {
		return transform.Find(name).GetComponent<AudioSource>();
	}
}
