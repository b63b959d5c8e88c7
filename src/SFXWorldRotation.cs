using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Uses a sound effect Audio clip to produce many layers of more uncomfortable sounding world rotation.
/// </summary>
/// <remarks>@ingroup CameraInfluencers
/// @nosubgrouping</remarks>
public class SFXWorldRotation : MonoBehaviour {
	[HideInInspector]
	public AudioSource audioSource;

	private DegreesWorldRotator worldRotator;
	private Quaternion oldWorldRotation;
	private float rotChangeSmooth = 0f;

	[Header("Settings")]
	/// The degrees per second rotation change at which max pitch and volume are reached.
	public float magForFullPitch = 252f;
	/// Multiplied by the production of this frame with the last to ease
	public float smoothingMult = 1f;
	/// Decremented on top of the production multiplication
	public float smoothingLin = 3600f;
	/// The minimum pitch of the sound effect
	public float minPitch = 0.05f;
	/// The maximum pitch of the sound effect.
	public float maxPitch = 0.5f;
	/// The maximum volume of the sound effect, minimum is always 0.
	public float maxVolume = 0.35f;

	// ------------------------------ Functions ------------------------------
	#region Functions
	void Start() {
		audioSource = GetComponent<AudioSource>();

		// Only the first file with a supported extension is loaded. Setting i to Length ends the
		// loop after that match. The string switch is case-sensitive, so ".MP3" or ".WAV" are
		// skipped.
		DirectoryInfo info = new DirectoryInfo(Application.streamingAssetsPath + "/Custom World Rotation Sound/");
		FileInfo[] fileInfo = info.GetFiles();
		for (int i = 0; i < fileInfo.Length; i++) {
			switch(fileInfo[i].Extension) {
				case ".mp3":
				case ".wav":
				case ".ogg":
					StartCoroutine(LoadSound("file:///" + info + "/" + fileInfo[i].Name));
					i = fileInfo.Length;
					break;
			}
		}

		worldRotator = FindObjectOfType<DegreesWorldRotator>();
	}

	/// <summary>
	/// The clip is swapped in only after the download finishes. Until then the source keeps
	/// whatever clip it already had.
	/// </summary>
	IEnumerator LoadSound(string path) {
		WWW www = new WWW(path);
		yield return www;

		audioSource.clip = www.audioClip;
		audioSource.Play();
	}

	void Update() {
		// Angle turned since last frame, over frame time: degrees per second (none while time stands).
		float rotChange = Time.deltaTime > 0 ? Mathf.Abs(Quaternion.Angle(oldWorldRotation, worldRotator.transform.rotation))/Time.deltaTime : 0;
		
		rotChangeSmooth = HQ.EaseFloat(rotChangeSmooth, rotChange, smoothingMult, smoothingLin);

		// The smoothed change is clamped to magForFullPitch, so anything past it holds at maxPitch
		// and maxVolume. At 0 the pitch is minPitch and the volume is 0, which makes the sound
		// silent while the world is still.
		audioSource.pitch = HQ.MathEasing.ExpoEaseOut(minPitch, maxPitch, Mathf.Clamp(rotChangeSmooth, 0, magForFullPitch), magForFullPitch);
		audioSource.volume = HQ.MathEasing.ExpoEaseOut(0, maxVolume, Mathf.Clamp(rotChangeSmooth, 0, magForFullPitch), magForFullPitch);

		// Stored after use so the next frame measures only its own change.
		oldWorldRotation = worldRotator.transform.rotation;
	}
	#endregion
}
