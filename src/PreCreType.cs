using UnityEngine;

/// <summary>
/// One group of preloaded objects to clone from; ManagerGen and ManagerEffects find the group by
/// this object's name and then the object by its own name.
/// </summary>
public class PreCreType : MonoBehaviour
{
	/// Only used to name the group in lookup errors.
	public string typeName = "";
	public GameObject[] preCres = new GameObject[0];
}
