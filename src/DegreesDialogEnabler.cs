/*
 * Switches every listed object on when this component wakes.
 */
using UnityEngine;
public class DegreesDialogEnabler : MonoBehaviour
{
	public GameObject[] gobbos;
	private void Awake()
	{
		for (int i = 0; i < this.gobbos.Length; i++)
		{
			this.gobbos[i].SetActive(true);
		}
	}
}
