/*
 * Each frame, sorts a cached list of lone sprite renderers and sort groups by depth along the main
 * camera's forward axis, then writes consecutive sortingOrder values. GatherSrends rebuilds the
 * list in a coroutine that waits two frames and scans the scene in chunks, and sorting pauses
 * while it runs. Further gathers are refused until canLoadSrendsDelay seconds pass, when Update
 * reopens the gate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SortingManager : MonoBehaviour
{
	private bool canLoadSrends = true;
	private float canLoadSrendsDelay = 0.1f;
	private float canLoadSrendsTimer;
	private Camera cam;
	private List<SrendOrSgroup> allSorted = new List<SrendOrSgroup>();
	
	private bool sortingSrends;
	
	/// <summary>
	/// Each entry is either a lone renderer or a whole group, told apart by isSgroup.
	/// </summary>
	private struct SrendOrSgroup
	{
		public bool isSgroup;
		public SpriteRenderer srend;
		public SortGroup sgroup;
		
		public SrendOrSgroup(SpriteRenderer srend)
		{
			this.srend = srend;
			this.sgroup = null;
			this.isSgroup = false;
		}
		public SrendOrSgroup(SortGroup sgroup)
		{
			this.sgroup = sgroup;
			this.srend = null;
			this.isSgroup = true;
		}
	}
	private SpriteRenderer[] allSrends;
	private SortGroup[] allSortGroups;
	private List<SpriteRenderer> invalidToSort = new List<SpriteRenderer>();
	
	private IEnumerator sortLoading;
	
	
	private void Start()
	{
		cam = Camera.main;
		
		GatherSrends();
	}
	
	
	public void GatherSrends()
	{
		// Calls made within the delay of the last accepted call are ignored. The timer starts even
		// when a disabled or inactive component starts no coroutine.
		if (canLoadSrends)
		{
			Debug.Log("Loading Srends for sorting");
			canLoadSrends = false;
			canLoadSrendsTimer = Time.time + canLoadSrendsDelay;
			
			if (enabled)
			{
				if (gameObject.activeSelf)
				{
					// A gather already in progress is stopped and restarted from scratch.
					if (sortLoading != null)
					{
						StopCoroutine(sortLoading);
					}
					
					sortLoading = LoadSrendSorting();
					StartCoroutine(sortLoading);
				}
			}
		}
	}
	private IEnumerator LoadSrendSorting()
	{
		sortingSrends = true;
		
		yield return null;
		yield return null;
		
		allSrends = GameObject.FindObjectsOfType<SpriteRenderer>();
		allSortGroups = GameObject.FindObjectsOfType<SortGroup>();
			
		allSorted.Clear();
		invalidToSort.Clear();

		for (int x = 0; x < allSortGroups.Length; x++)
		{
			// Outside play mode, SortGroup.Awake is called here so containedSpriteRenderers gets
			// filled.
			if (!Application.isPlaying)
			{
				allSortGroups[x].Awake();
			}
			// Renderers claimed by a group, either as children or through extraToSort, are kept
			// out of the lone list below.
			invalidToSort.AddRange(allSortGroups[x].containedSpriteRenderers);
			invalidToSort.AddRange(allSortGroups[x].extraToSort);
			allSorted.Add(new SrendOrSgroup(allSortGroups[x]));
			
			// Yields every 40 entries, starting at index 0, to spread the scan over frames.
			if (x % 40 == 0)
			{
				yield return null;
			}
		}
		
		for (int x = 0; x < allSrends.Length; x++)
		{
			if (!invalidToSort.Contains(allSrends[x]))
			{
				allSorted.Add(new SrendOrSgroup(allSrends[x]));
			}
			

			if (x % 40 == 0)
			{
				yield return null;
			}
		}
		
		sortingSrends = false;
	}
	
	
	private void Update()
	{
		if (!canLoadSrends && canLoadSrendsTimer < Time.time)
		{
			canLoadSrends = true;
		}
		
		if (!sortingSrends)
		{
			// Orders entries by depth, largest first, so the farthest get the lowest sortingOrder.
			// Example: a at depth 5 and b at depth 2 give 2.CompareTo(5) = -1, so a comes first.
			allSorted.Sort(delegate(SrendOrSgroup a, SrendOrSgroup b)
			{
				// Destroyed lone renderers sort ahead of everything and tie with each other.
				if (!a.isSgroup && a.srend == null)
				{
					return (!b.isSgroup && b.srend == null) ? 0 : -1;
				}
				
				if (!b.isSgroup && b.srend == null)
				{
					return 1;
				}
				
				Vector3 bCENTER = Vector3.zero;
				Vector3 aCENTER = Vector3.zero;
				
				if (b.isSgroup)
				{
					// A group's position is the bounds centre of its middle renderer at index
					// floor(length / 2), so 5 renderers use index 2; an empty group uses its
					// transform.
					int bMiddle = Mathf.FloorToInt(b.sgroup.containedSpriteRenderers.Length / 2f);
					if (bMiddle >= 0 && bMiddle < b.sgroup.containedSpriteRenderers.Length)
					{
						if (b.sgroup.containedSpriteRenderers[bMiddle] == null)
						{
							// Equal to another group whose middle renderer is destroyed.
							return (a.isSgroup && a.sgroup.containedSpriteRenderers.Length > 0 && a.sgroup.containedSpriteRenderers[a.sgroup.containedSpriteRenderers.Length / 2] == null) ? 0 : 1;
						}
					}
					
					if (b.sgroup.containedSpriteRenderers.Length > 0)
					{
						bCENTER = b.sgroup.containedSpriteRenderers[bMiddle].bounds.center;
					}
					else
					{
						bCENTER = b.sgroup.transform.position;
					}
				}
				
				if (a.isSgroup)
				{
					int aMiddle = Mathf.FloorToInt(a.sgroup.containedSpriteRenderers.Length / 2f);
					if (aMiddle >= 0 && aMiddle < a.sgroup.containedSpriteRenderers.Length)
					{
						if (a.sgroup.containedSpriteRenderers[aMiddle] == null)
						{
							return -1;
						}
					}
					if (a.sgroup.containedSpriteRenderers.Length > 0)
					{
						aCENTER = a.sgroup.containedSpriteRenderers[aMiddle].bounds.center;
					}
					else
					{
						aCENTER = a.sgroup.transform.position;
					}
				}

				Vector3 CENTER = b.isSgroup ? bCENTER : b.srend.bounds.center;
				
				return (Vector3.Dot(CENTER - cam.transform.position, cam.transform.forward)).CompareTo(Vector3.Dot((a.isSgroup ? aCENTER : a.srend.bounds.center) - cam.transform.position, cam.transform.forward));
			});
			
			
			// Values are handed out in list order. A group takes one per non-null member and
			// extra, while a lone entry takes one even if it was destroyed.
			int change = 0;
			for (int x = 0; x < allSorted.Count; x++)
			{
				if (allSorted[x].isSgroup)
				{
					for (int y = 0; y < allSorted[x].sgroup.containedSpriteRenderers.Length; y++)
					{
						if (allSorted[x].sgroup.containedSpriteRenderers[y] != null)
						{
							allSorted[x].sgroup.containedSpriteRenderers[y].sortingOrder = change;
							change ++;
						}
					}
					for (int y = 0; y < allSorted[x].sgroup.extraToSort.Length; y++)
					{
						if (allSorted[x].sgroup.extraToSort[y] != null)
						{
							allSorted[x].sgroup.extraToSort[y].sortingOrder = change;
							change ++;
						}
					}
				}
				else
				{
					if (allSorted[x].srend != null)
					{
						allSorted[x].srend.sortingOrder = change;
					}
					change ++;
				}
			}
		}
	}
	
}
