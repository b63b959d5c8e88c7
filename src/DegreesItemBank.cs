/*
 * Keeps the inventory, built from this object's children, and tracks held items by name. Refresh
 * rebuilds itemDictionary keyed by child name, gives each child whichever of DegreesItem or
 * SpriteRenderer it lacks, and stacks items that are not moving in a column; children with neither
 * component are renamed and parked in a separate column. HoldItem and DropItem update heldItems
 * and the item's held flag, start its motion and then refresh. Every frame RefreshHeldItemPos lays
 * held items out in rows across the top of the UI camera's view, in pickup order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[ExecuteInEditMode]
public class DegreesItemBank : MonoBehaviour
{
	[Header("Inventory Settings")]
	public float inventoryEdgePadding = 0.05f;
	public int itemsPerScreenWidth = 16;
	public static DegreesItemBank ins;
	public bool refresh;
	public Dictionary<string, DegreesItem> itemDictionary;
	public List<string> heldItems;
	public AudioClip itemGotAudioClip;
	private void Awake()
	{
		this.Refresh();
		DegreesItemBank.ins = this;
		this.heldItems = new List<string>();
	}
	public void HoldItem(string itemName, bool silently = false)
	{
		// Unknown names and names already held are ignored, so a repeated call adds no second
		// entry.
		if (this.itemDictionary.ContainsKey(itemName) && !this.heldItems.Contains(itemName))
		{
			this.heldItems.Add(itemName);
			this.itemDictionary[itemName].held = true;
			if (!silently)
			{
				// The pickup starts at the current talker's position, or at the world origin when
				// there is no talker.
				this.itemDictionary[itemName].PickUp((DialogueUI.ins.talkerObject != null) ? DialogueUI.ins.talkerObject.transform.position : Vector3.zero);
			}
			this.Refresh();
		}
	}
	public void DropItem(string itemName)
	{
		if (this.heldItems.Contains(itemName))
		{
			this.heldItems.Remove(itemName);
			this.itemDictionary[itemName].held = false;
			// With no talker, the item falls to a point 1000 units straight below where it is.
			this.itemDictionary[itemName].Drop((DialogueUI.ins.talkerObject != null) ? DialogueUI.ins.talkerObject.transform.position : (this.itemDictionary[itemName].transform.position + Vector3.down * 1000f));
			this.Refresh();
		}
	}
	private void Refresh()
	{
		this.itemDictionary = new Dictionary<string, DegreesItem>();
		int itemIndex = 0;
		int noItemIndex = 0;
		foreach (Transform transform in base.transform)
		{
			DegreesItem degreesItem = transform.gameObject.GetComponent<DegreesItem>();
			SpriteRenderer spriteRenderer = transform.gameObject.GetComponent<SpriteRenderer>();
			if (degreesItem == null && spriteRenderer == null)
			{
				// The "NO" prefix check stops repeated refreshes from wrapping the name again.
				if (!transform.gameObject.name.StartsWith("NO"))
				{
					transform.gameObject.name = "NO ITEM, NO SCRIPT? (" + transform.gameObject.name + ")";
				}
				// Each of these children goes 16 units lower at x -16, so the third one sits at
				// (-16, -40).
				transform.localPosition = new Vector3(-16f, -8 - 16 * noItemIndex);
				noItemIndex++;
			}
			else
			{
				Sprite sprite = null;
				// A child with only a DegreesItem gets a SpriteRenderer showing the item's sprite;
				// a child with a SpriteRenderer has that sprite copied into its DegreesItem, which
				// is added if missing.
				if (spriteRenderer == null)
				{
					spriteRenderer = transform.gameObject.AddComponent<SpriteRenderer>();
					sprite = degreesItem.sprite;
					spriteRenderer.sprite = degreesItem.sprite;
				}
				else
				{
					if (degreesItem == null)
					{
						degreesItem = transform.gameObject.AddComponent<DegreesItem>();
					}
					sprite = spriteRenderer.sprite;
					degreesItem.sprite = spriteRenderer.sprite;
				}
				// Children with the same name share one key, and the later child replaces the
				// earlier one.
				this.itemDictionary[transform.gameObject.name] = degreesItem;
				// Held or dropping items keep their position so their motion is not reset, but
				// they still use an index and leave a gap in the column.
				if (!degreesItem.held && !degreesItem.dropping)
				{
					transform.localPosition = new Vector3(0f, -16 * itemIndex);
				}
				itemIndex++;
			}
		}
		this.RefreshHeldItemPos();
	}
	private void RefreshHeldItemPos()
	{
		if (this.heldItems != null)
		{
			int count = this.heldItems.Count;
			for (int i = 0; i < count; i++)
			{
				// The vertical padding is scaled by aspect, so the top margin equals the side
				// margin in pixels.
				Vector3 rowLeft = HQ.camController.uiCam.ViewportToWorldPoint(new Vector3(this.inventoryEdgePadding, 1f - HQ.camController.uiCam.aspect * this.inventoryEdgePadding, HQ.camController.uiCam.nearClipPlane + 1f));
				Vector3 rowRight = HQ.camController.uiCam.ViewportToWorldPoint(new Vector3(1f - this.inventoryEdgePadding, 1f - HQ.camController.uiCam.aspect * this.inventoryEdgePadding, HQ.camController.uiCam.nearClipPlane + 1f));
				Vector3 rowSpan = rowRight - rowLeft;
				float slotWidth = rowSpan.magnitude / this.itemsPerScreenWidth;
				// Rows hold itemsPerScreenWidth items: with 16 per row, item 17 falls in row 17 /
				// 16 = 1, one slot width below the first row.
				Vector3 targetPosition = rowLeft + rowSpan.normalized * HQ.Mod(i, this.itemsPerScreenWidth) * slotWidth + Vector3.down * Mathf.FloorToInt(i / this.itemsPerScreenWidth) * slotWidth;
				targetPosition.z = -900f;
				this.itemDictionary[this.heldItems[i]].targetPosition = targetPosition;
			}
		}
	}
	private void Update()
	{
		// Ticking refresh in the inspector runs one rebuild, also in edit mode, and then the flag
		// clears itself.
		if (this.refresh)
		{
			this.Refresh();
			this.refresh = false;
		}
		this.RefreshHeldItemPos();
	}
}
