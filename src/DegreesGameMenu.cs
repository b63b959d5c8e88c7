using UnityEngine;
/// <summary>
/// The in-game menu; the menu control opens and closes it, and dialogue waits while it is open.
/// </summary>
public class DegreesGameMenu : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the last instance to wake wins.
	/// </summary>
	public static DegreesGameMenu ins;
	public bool isOpen;
	private void Awake()
	{
		DegreesGameMenu.ins = this;
	}
	private void Update()
	{
		if (HQ.controls.menu.IsDown())
		{
			this.isOpen = !this.isOpen;
		}
	}
}
