using UnityEngine;
/// <summary>
/// Turns a talker while it speaks: it faces a set rotation for the dialogue, wobbles about z as
/// letters are typed, and goes back to where it was when the dialogue ends.
/// </summary>
public class DialogVisuals : MonoBehaviour
{
	[System.Serializable]
	public class SpeechSettings
	{
		public int charsPerRotation = 1;
		public int charsPerSpeakingSound = 2;
		/// <summary>
		/// Maps a letter's value in 0..1 to degrees about z.
		/// </summary>
		public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, -5f), new Keyframe(1f, 5f));
		public AudioClip speakingSound;
	}
	public SpeechCharacters character;
	public Quaternion targetLocalRot = Quaternion.identity;
	[HideInInspector]
	public Quaternion dialogStartingLocalRot = Quaternion.identity;
	public SpeechSettings speechSettings = new SpeechSettings();
	private Quaternion dialogLocalRot = Quaternion.identity;
	private bool inDialog;
	private void Awake()
	{
		this.dialogStartingLocalRot = base.transform.localRotation;
	}
	/// <summary>
	/// The starting rotation is only taken when not already in a dialogue, so a restart does not
	/// remember the turned pose as home.
	/// </summary>
	public void DialogStarted(Quaternion rotation)
	{
		if (!this.inDialog)
		{
			this.dialogStartingLocalRot = base.transform.localRotation;
			this.inDialog = true;
		}
		this.dialogLocalRot = rotation;
		base.transform.localRotation = rotation;
	}
	public void SetRotation(float angle)
	{
		base.transform.localRotation = this.dialogLocalRot * Quaternion.Euler(0f, 0f, angle);
	}
	public void DialogEnded()
	{
		base.transform.localRotation = this.dialogStartingLocalRot;
		this.inDialog = false;
	}
	/// <summary>
	/// Letters a to z, either case, spread evenly from 0 to 1; any other character is folded onto
	/// the same range by its code.
	/// </summary>
	public float CharToZito(char c)
	{
		char lower = char.ToLowerInvariant(c);
		if (lower >= 'a' && lower <= 'z')
		{
			return (lower - 'a') / 25f;
		}
		return (lower % 26) / 25f;
	}
	public DialogVisuals.SpeechSettings GetSpeechSettings()
	{
		return this.speechSettings;
	}
}
