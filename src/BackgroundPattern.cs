using UnityEngine;
/// <summary>
/// The background behind the worlds; remembers which of the four worlds are dead.
/// </summary>
public class BackgroundPattern : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the last instance to wake wins.
	/// </summary>
	public static BackgroundPattern ins;
	public bool labIsDead;
	public bool waterIsDead;
	public bool gardenIsDead;
	public bool indoorIsDead;
	private void Awake()
	{
		BackgroundPattern.ins = this;
	}
}
