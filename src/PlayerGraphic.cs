using UnityEngine;
/// <summary>
/// The player's visible body; holds the effect played when an item arrives.
/// </summary>
public class PlayerGraphic : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the last instance to wake wins.
	/// </summary>
	public static PlayerGraphic ins;
	public ParticleSystem gotItemVFX;
	private void Awake()
	{
		PlayerGraphic.ins = this;
	}
}
