/*
 * Serves as a base for objects the player can bump; BumpedByPlayer does nothing here and
 * subclasses override it.
 */
using UnityEngine;
public class DegreesBumper : MonoBehaviour
{
	public float bumpPower = 2f;
	public void Start()
	{
	}
	public virtual void BumpedByPlayer()
	{
	}
}
