using UnityEngine;
/// <summary>
/// Marks which world a scene belongs to and whether it is alive; the level manager reads it to
/// tell the background which worlds are dead.
/// </summary>
public class IsDeadWorld : MonoBehaviour
{
	public enum Worlds
	{
		Lab,
		Water,
		Garden,
		Indoor
	}
	public bool isAlive = true;
	public IsDeadWorld.Worlds world;
}
