/*
 * Holds the shared per-type terrain settings list, which MalleableTerrain indexes by its enum
 * value, and a static instance slot that MalleableTerrain fills on demand.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MalleableMother : MonoBehaviour
{
	public static MalleableMother ins;
	public bool refreshAll;
	public Material deadWorldMaterial;
	
	[Header("Settings")]
	public List<MalleableSettings> malleableSettings = new List<MalleableSettings>();
	
	public enum MalleableTypes
	{
		/// <summary>
		/// CUSTOM is -1 so the remaining values start at 0 and match malleableSettings indices.
		/// </summary>
		CUSTOM = -1,
		LAB_Tiles,
		TOWN_Rocks,
		WILDS_Rocks,
		INDOOR_Bricks,
		WILDS_RichTiles,
		INDOOR_StickyBricks
	}
	
	[System.Serializable]
	public class MalleableSettings
	{
		public MalleableTypes type;
		public float inwardOffset = 0.25f;
		public float nodesInwardOffset;
		public bool nodesOnTop;
		public Sprite[] nodeSprites;
		public Sprite[] rimSprites;
		public Material innerMat;
	}
	
	
	private void Start()
	{
		
	}
}
