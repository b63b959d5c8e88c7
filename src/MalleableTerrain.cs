/*
 * Builds a filled mesh and decorative sprites from the outline of the attached PolygonCollider2D.
 * Each Update takes settings from MalleableMother by type and triangulates the collider points
 * into the mesh. For every point it then places a corner sprite and lays a row of rim sprites
 * along the edge to the next point, reusing, creating or destroying child objects to match the
 * point count. Sprite picks pass seed-derived values that restart each build. In play mode Awake
 * builds once and then disables the component.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[SelectionBase]
[RequireComponent(typeof(PolygonCollider2D))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MalleableTerrain : MonoBehaviour
{
	[Header("Edit Mode (hotkeys: TAB, CTRL)")]
	public bool edit;
	
	[Header("Controls")]
	public bool rerollSeed = true;
	public bool refresh;
	[Header("Settings")]
	public MalleableMother.MalleableTypes type = MalleableMother.MalleableTypes.TOWN_Rocks;
	[SerializeField]private MalleableMother.MalleableSettings settings;
	public bool deadWorld;
	
	[Space(10)]
	public bool disableOnPlay = true;
	
	private static float snapFactor = 4;
	
	/// <summary>
	/// These are offsets along local -Z applied before TransformPoint: rim pieces move by 0.05 and
	/// corner sprites by 0.1.
	/// </summary>
	private static float rimForward = 0.05f;
	private static float nodesForward = 0.1f;
	
	private static string sortingLayer = "Default";
	
	private static Color normalColour = new Color32(33, 25, 76, 255);
	private static Color deleteColour = new Color32(255, 76, 149, 255);
	private static Color addColour = new Color32(255, 255, 153, 255);
	
	[SerializeField][HideInInspector]private bool initialized;
	
	[SerializeField][HideInInspector]private PolygonCollider2D polyColl;
	[SerializeField][HideInInspector]private MeshFilter meshFilter;
	[SerializeField][HideInInspector]private MeshRenderer innerMeshRenderer;
	[SerializeField][HideInInspector]private GameObject rimObject;
	/// <summary>
	/// Both lists are indexed like the collider points: entry i is the corner sprite for point i,
	/// or the rim row for the edge from point i to the next point.
	/// </summary>
	[SerializeField][HideInInspector]private List<SpriteRenderer> nodeSrends = new List<SpriteRenderer>();
	[SerializeField][HideInInspector]private List<RimGraphic> rimGraphics = new List<RimGraphic>();
	private bool oldDeadWorld;
	
	public int seed;
	public bool flipNormals;
	
	private static MalleableTerrain mt;
	private int seedIncrements;
	
	/// <summary>
	/// One edge's row of rim pieces. List&lt;RimGraphic&gt;'s indexer returns a copy of the struct,
	/// but the copy shares the same srends list, so changes made by ProcessSrends stay in the
	/// stored entry.
	/// </summary>
	[System.Serializable]
	private struct RimGraphic
	{
		[SerializeField]public List<SpriteRenderer> srends;
		[SerializeField]private MalleableTerrain malleableTerrain;
		
		public RimGraphic(MalleableTerrain malleableTerrain)
		{
			srends = new List<SpriteRenderer>();
			this.malleableTerrain = malleableTerrain;
		}
		
		/// <summary>
		/// Tiles one edge with full-length copies of the sprite, then adds a last piece shrunk
		/// along X to cover what is left, pushing each piece inward by inwardOffset. It then
		/// destroys pieces the edge no longer needs. Points are in terrain-local space.
		/// </summary>
		public void ProcessSrends(Sprite sprite, Vector3 currentPoint, Vector3 nextPoint, Vector3 currentToNextPoint, Vector3 currentToNextNormal, Vector3 currentToNextMidPoint)
		{
			if (sprite != null)
			{
				float spriteUnitLength = sprite.rect.width / sprite.pixelsPerUnit;
				float squashStretch = 1;
				
				// Example: a 64 px sprite at 32 pixels per unit is 2 units long, so a 5-unit edge
				// needs ceil(2.5) = 3 pieces. The first two are centred at 1 and 3, and the last
				// is scaled (5 - 4) / 2 = 0.5 and centred at 4 + 0.5 = 4.5, covering 4 to 5.
				int neededSrends = Mathf.CeilToInt(currentToNextPoint.magnitude / spriteUnitLength);
				int x = 0;
				float totalLength = 0;
				for (; x < neededSrends; x++)
				{
					// Reuses the piece at this index, adds one when the list is short, and
					// replaces entries that compare equal to null, such as destroyed objects.
					if (srends.Count <= x)
					{
						srends.Add(malleableTerrain.CreateNewSrend("Rim Graphic (part " + x + ")", currentPoint));
					}
					else if (srends[x] == null)
					{
						srends[x] = malleableTerrain.CreateNewSrend("Rim Graphic (part " + x + ")", currentPoint);
					}
					srends[x].sprite = sprite;
					
					Vector3 direction = currentToNextPoint.normalized * spriteUnitLength;
					
					if (x < neededSrends - 1)
					{
						srends[x].transform.position = malleableTerrain.transform.TransformPoint(
							currentPoint
							+ direction / 2
							+ direction * x
							
							- Vector3.forward * rimForward
							- currentToNextNormal * malleableTerrain.settings.inwardOffset
						);
						srends[x].transform.localScale = new Vector3(
							squashStretch, 
							1,
							1
						);
					}
					else
					{
						srends[x].transform.localScale = new Vector3(
							((currentToNextPoint.magnitude - (neededSrends - 1) * spriteUnitLength) / spriteUnitLength),
							srends[x].transform.localScale.y,
							srends[x].transform.localScale.z
						);
						
						srends[x].transform.position = malleableTerrain.transform.TransformPoint(
							currentPoint
							+ direction * x
							+ direction * (srends[x].transform.localScale.x * 0.5f)
							
							- Vector3.forward * rimForward
							- currentToNextNormal * malleableTerrain.settings.inwardOffset
						);
						
						if (Application.isPlaying)
						{
							srends[x].material.mainTextureScale = new Vector2(srends[x].transform.localScale.x / 1, srends[x].material.mainTextureScale.y);
						}
					}
					
					// LookAt aims the piece from its own position toward the edge normal, with up
					// set to the terrain's -forward. The 90 degree turn about its right axis then
					// lays it back into the terrain's plane, with its vertical axis along the
					// normal.
					srends[x].transform.LookAt(malleableTerrain.transform.TransformPoint(srends[x].transform.localPosition + currentToNextNormal), -malleableTerrain.transform.forward);
					srends[x].transform.rotation = Quaternion.AngleAxis(90, srends[x].transform.right) * srends[x].transform.rotation;
					
					totalLength += spriteUnitLength * srends[x].transform.localScale.x;
					
					srends[x].sortingLayerName = MalleableTerrain.sortingLayer;
					
					// Rim pieces go first among siblings when nodesOnTop is set and last
					// otherwise, which is the reverse of the corner sprites.
					if (malleableTerrain.settings.nodesOnTop)
					{
						srends[x].transform.SetAsFirstSibling();
					}
					else
					{
						srends[x].transform.SetAsLastSibling();
					}
				}
				
				// Trims surplus pieces from the end so a shorter edge or a longer sprite leaves
				// nothing behind; null entries are only removed.
				for (; x < srends.Count;)
				{
					if (srends[srends.Count - 1] != null)
					{
						DestroyImmediate(srends[srends.Count - 1].gameObject);
					}
					srends.RemoveAt(srends.Count - 1);
				}
			}
			else
			{
				Debug.LogWarning("Malleable Terrain: " + malleableTerrain.name + " has a null sprite");
			}
		}
	}
	
	
	/// <summary>
	/// Runs only in play mode. It re-enables the collider, which edit-mode Updates switch off,
	/// builds once, and disables the component so Update does not run again.
	/// </summary>
	private void Awake()
	{
		if (Application.isPlaying)
		{
			if (!initialized)
			{
				initialized = true;
				polyColl.enabled = true;
				
				Update();
				
				enabled = false;
			}
		}
	}
	
	
	private void Start()
	{
		
	}
	
	
	public void Update()
	{
		if (MalleableMother.ins == null)
		{
			MalleableMother.ins = GameObject.FindObjectOfType<MalleableMother>();
		}
		
		// Update inner material
		if (deadWorld != oldDeadWorld)
		{
			// Existing sprites took their material from deadWorld when they were created, so a
			// change forces the refresh that deletes them for recreation.
			refresh = true;
		}
		oldDeadWorld = deadWorld;
		
		if (refresh)
		{
			refresh = false;
			
			// Each pass deletes one corner sprite and one rim row while children remain, up to
			// 1000 passes; the log fires on the last pass if children are still left.
			for (int x = 0; x < 1000; x++)
			{
				if (transform.childCount > 0)
				{
					DestroyLastNodeSrend();
					DestroyLastRimGraphics();
					if (x == 999)
					{
						Debug.Log("Hey, it's " + name + ". I still have " + transform.childCount + " children after " + x + " refresh steps. I'm probably broken; please come manually clear me! :(");
					}
				}
				else
				{
					break;
				}
			}
		}
		
		// Cast to int as a list index; needs an entry per enum value up to type, and
		// MalleableMother.ins must be non-null here. A CUSTOM terrain keeps its own settings.
		if (type != MalleableMother.MalleableTypes.CUSTOM)
		{
			settings = MalleableMother.ins.malleableSettings[(int)type];
		}
		
		if (innerMeshRenderer == null)
		{
			innerMeshRenderer = GetComponent<MeshRenderer>();
		}
		innerMeshRenderer.material = settings.innerMat;
		innerMeshRenderer.enabled = !deadWorld;
		
		// Components
		if (meshFilter == null)
		{
			meshFilter = GetComponent<MeshFilter>();
		}
		
		if (polyColl == null)
		{
			polyColl = GetComponent<PolygonCollider2D>();
		}
		
		if (polyColl == null)
		{
			Debug.Log(name + " has no polygon collider");
			return;
		}
		if (!Application.isPlaying)
		{
			if (polyColl.enabled)
			{
				polyColl.enabled = false;
			}
		}
		
		ResetSeedIncrements();
		
		if (rerollSeed)
		{
			rerollSeed = false;
			
			HQ.ResetRandomSeed();
			// Runs only when rerollSeed is set. It draws a seed from a symmetric float range,
			// truncates it to int and clears the flag, so the seed then stays fixed.
			seed = (int)Random.Range(-1.6106127e+09f, 1.6106127e+09f);
		}
		
		int pointCount = polyColl.GetTotalPointCount();
		
		Mesh newMesh = new Mesh();
		
		Vector2[] points = polyColl.points;
		
		var newVertices = new Vector3[pointCount];
		
		for (int x = 0; x < pointCount; x++)
		{
			var pointC = points[x];
			
			// Create the mesh
			newVertices[x] = new Vector3(pointC.x, pointC.y, 0);
		}

		Triangulator tr = new Triangulator(points); // triangulate the shape
		int[] indices = tr.Triangulate(); // get indices for drawing the mesh
		
		newMesh.vertices = newVertices;
		newMesh.triangles = indices;

		meshFilter.mesh = newMesh;

		
		// Node and rim graphics
		int x2 = 0;
		// Previous and next points wrap around, so point 0's previous point is the last point and
		// the last point's next point is point 0.
		for (; x2 < polyColl.points.Length; x2++)
		{
			Vector3 prevPoint;
			if (x2 > 0)
			{
				prevPoint = polyColl.points[x2 - 1];
			}
			else
			{
				prevPoint = polyColl.points[polyColl.points.Length - 1];
			}
			Vector3 currentPoint = polyColl.points[x2];
			Vector3 nextPoint;
			if (x2 < polyColl.points.Length - 1)
			{
				nextPoint = polyColl.points[x2 + 1];
			}
			else
			{
				nextPoint = polyColl.points[0];
			}
			
			Vector2 prevToCurrentVector = currentPoint - prevPoint;
			// Uses the left perpendicular of the edge, negated by flipNormals: an edge along (1,
			// 0) gives (0, 1), or (0, -1) when flipped.
			Vector3 prevToCurrentNormal = ((flipNormals ? -1 : 1) * new Vector3(-prevToCurrentVector.y, prevToCurrentVector.x, 0)).normalized;
			
			Vector2 currentToNextVector = nextPoint - currentPoint;
			Vector3 currentToNextNormal = ((flipNormals ? -1 : 1) * new Vector3(-currentToNextVector.y, currentToNextVector.x, 0)).normalized;
			Vector3 currentToNextMidPoint = (currentPoint + nextPoint) / 2;
			
			string nodeName = "Node Graphic";
			// The normalized sum of both edge normals points along the corner's bisector; normals
			// (0, 1) and (1, 0) give about (0.71, 0.71).
			var combinedNormals = (currentToNextNormal + prevToCurrentNormal).normalized;
			var combinedNormal = (currentToNextNormal + prevToCurrentNormal).normalized;
			
			
			// Node graphics
			if (nodeSrends.Count <= x2)
			{
				nodeSrends.Add(CreateNewSrend(nodeName, Vector3.zero));
			}
			else if (nodeSrends[x2] == null)
			{
				nodeSrends[x2] = CreateNewSrend(nodeName, Vector3.zero);
			}
				
			// The sprite is placed at the point first so it can be aimed along the bisector, then
			// moved inward by inwardOffset plus nodesInwardOffset and along -Z by nodesForward.
			nodeSrends[x2].transform.position = transform.TransformPoint(currentPoint);
			nodeSrends[x2].transform.LookAt(transform.TransformPoint(new Vector3(combinedNormal.x, combinedNormal.y, 0) + new Vector3(currentPoint.x, currentPoint.y, 0)), -transform.forward);
			nodeSrends[x2].transform.rotation = Quaternion.AngleAxis(90, nodeSrends[x2].transform.right) * nodeSrends[x2].transform.rotation;
			
			nodeSrends[x2].transform.position = transform.TransformPoint(
				currentPoint
				
				- Vector3.forward * nodesForward
				- combinedNormals * (settings.inwardOffset + settings.nodesInwardOffset)
			);
			nodeSrends[x2].sortingLayerName = sortingLayer;
			
			if (settings.nodesOnTop)
			{
				nodeSrends[x2].transform.SetAsLastSibling();
			}
			else
			{
				nodeSrends[x2].transform.SetAsFirstSibling();
			}
			
			// Each pick takes one GetSeedIncremental value. With seed 100, point 0's corner gets
			// 101 and its rim 102, and point 1's corner gets 103. With no rim sprites, the corners
			// take consecutive values. An empty nodeSprites array leaves the sprite null.
			var bg = settings.nodeSprites.Length > 0 ? settings.nodeSprites[HQ.RandomRange(0, (settings.nodeSprites.Length), GetSeedIncremental())] : null;

			if (nodeSrends[x2].sprite != bg)
			{
				nodeSrends[x2].sprite = bg;
			}

			// Rim graphics
			if (settings.rimSprites.Length > 0)
			{
				if (rimGraphics.Count <= x2)
				{
					rimGraphics.Add(CreateNewRimGraphic(currentToNextMidPoint));
				}
				rimGraphics[x2].ProcessSrends(settings.rimSprites[HQ.RandomRange(0, (settings.rimSprites.Length), GetSeedIncremental())], currentPoint, nextPoint, currentToNextVector, currentToNextNormal, currentToNextMidPoint);
			}
		}
		
		// Here x2 equals the point count; both lists are trimmed from the end until neither is
		// longer, so removed points lose their sprites.
		for (; x2 < Mathf.Max(nodeSrends.Count, rimGraphics.Count);)
		{
			if (x2 < nodeSrends.Count)
			{
				DestroyLastNodeSrend();
			}
			
			if (x2 < rimGraphics.Count)
			{
				DestroyLastRimGraphics();
			}
		}
	}
	
	/// <summary>
	/// Projects q onto the line through p1 and p2 by subtracting the part of p1-to-q that is
	/// perpendicular to it. Example: p1 (0,0), p2 (2,0), q (1,3) give d (0,3) and the result (1,0).
	/// Equal p1 and p2 divide by zero.
	/// </summary>
	private Vector3 GetClosestPointOnLine(Vector3 p1, Vector3 p2, Vector3 q)
	{
		var pq = q - p1;
		var pd = p2 - p1;
		Vector3 d = pq - pd * Vector3.Dot(pq, pd) / pd.sqrMagnitude;
		return q - d;
	}
	
	/// <summary>
	/// Parents a new sprite object to the terrain and then sets its world position. Its material is
	/// loaded from Resources by name, chosen by deadWorld at creation.
	/// </summary>
	private SpriteRenderer CreateNewSrend(string name, Vector3 position)
	{
		var go = new GameObject();
		go.transform.SetParent(transform);
		go.transform.position = position;
		go.transform.localScale = Vector3.one;
		go.name = name;
		var srend = go.AddComponent<SpriteRenderer>();
		srend.material = deadWorld ? Resources.Load("deadMalleableTerrainRimMat") as Material : Resources.Load("malleableTerrainRimMat") as Material;
		return srend;
	}
	
	private RimGraphic CreateNewRimGraphic(Vector3 position)
	{
		RimGraphic rimGraphic = new RimGraphic(this);
		return rimGraphic;
	}
	
	private void DestroyLastNodeSrend()
	{
		if (nodeSrends.Count > 0)
		{
			int index = nodeSrends.Count - 1;
			if (nodeSrends[index] == null)
			{
				nodeSrends.RemoveAt(index);
				return;
			}
			
			DestroyImmediate(nodeSrends[index].gameObject);
			
			nodeSrends.RemoveAt(index);
		}
	}
	
	/// <summary>
	/// Destroys each surviving piece of the last rim row and then removes the row; an empty list is
	/// left alone.
	/// </summary>
	private void DestroyLastRimGraphics()
	{
		if (rimGraphics.Count > 0)
		{
			int index = rimGraphics.Count - 1;
			
			var srendsToDestroy = rimGraphics[rimGraphics.Count - 1].srends;
			
			for (int x = 0; x < srendsToDestroy.Count; x++)
			{
				if (srendsToDestroy[x] != null)
				{
					DestroyImmediate(srendsToDestroy[x].gameObject);
				}
			}

			rimGraphics.RemoveAt(index);
		}
	}
	
	
	
	private void ResetSeedIncrements()
	{
		seedIncrements = 0;
	}
	
	private int GetSeedIncremental()
	{
		seedIncrements ++;
		return seedIncrements + seed;
	}
}
