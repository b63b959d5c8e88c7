/*
 * Caches the SpriteRenderers under this object in Awake; SortingManager numbers them, plus
 * extraToSort, as one block placed by depth.
 */
using UnityEngine;

public class SortGroup : MonoBehaviour
{
	[System.NonSerialized]public SpriteRenderer[] containedSpriteRenderers;
	public SpriteRenderer[] extraToSort;
	
	
	public void Awake()
	{
		containedSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
	}
	
	
	private void Start()
	{
		
	}
}
