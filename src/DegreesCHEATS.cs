/*
 * Registers itself as the shared instance on Awake and shows the cheat floor only when cheatingOn
 * is set.
 */
using UnityEngine;
public class DegreesCHEATS : MonoBehaviour
{
	public static DegreesCHEATS ins;
	public bool cheatingOn;
	public GameObject cheatFloor;
	private void Awake()
	{
		DegreesCHEATS.ins = this;
		this.cheatFloor.SetActive(this.cheatingOn);
	}
}
