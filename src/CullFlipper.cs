/*
 * Shows one of two child faces by the sign of the object's forward z: the first child when it is
 * positive, the second otherwise. Update calls Show only when that sign changes, and Hide turns
 * every child off until the next flip or Show call. Show needs at least two children.
 */
using System.Collections.Generic;
using UnityEngine;
public class CullFlipper : MonoBehaviour
{
	private int flipFaceIndex;
	private bool turnedOn;
	private GameObject[] flipFaces;
	private void Awake()
	{
		List<GameObject> childObjects = new List<GameObject>();
		foreach (Transform transform in base.transform)
		{
			childObjects.Add(transform.gameObject);
		}
		this.flipFaces = childObjects.ToArray();
		this.turnedOn = (base.transform.forward.z > 0f);
		this.Show();
	}
	private void Update()
	{
		bool facingForward = base.transform.forward.z > 0f;
		if (facingForward != this.turnedOn)
		{
			this.turnedOn = facingForward;
			this.Show();
		}
	}
	public void Show()
	{
		this.flipFaces[0].SetActive(this.turnedOn);
		this.flipFaces[1].SetActive(!this.turnedOn);
	}
	public void Hide()
	{
		for (int i = 0; i < this.flipFaces.Length; i++)
		{
			this.flipFaces[i].SetActive(false);
		}
	}
}
