/*
 * Moves one inventory item between the world and an inventory slot on screen. While the item is
 * held or dropping, Update passes its position to HQ.EaseVector3 with targetPosition each frame;
 * the item bank keeps targetPosition updated for held items, and Drop sets it for a drop. PickUp
 * and Drop each stop the other's coroutine before starting their own. The drop coroutine runs on
 * DegreesWorldRotator.ins, so it is stopped there as well.
 */
using System;
using System.Collections;
using UnityEngine;
public class DegreesItem : MonoBehaviour
{
	public Sprite sprite;
	public bool held;
	public bool dropping;
	public Vector3 targetPosition;
	private SpriteRenderer spriter;
	private Quaternion originalRot;
	private Vector3 originalPos;
	private IEnumerator pickUpCoroutine;
	private IEnumerator dropCoroutine;
	private float easeMult = 4f;
	private float easeLin = 5f;
	private void Awake()
	{
		// Each item gets its own ease factors scaled by 0.85 to 1.15, for example 4 * 0.9 = 3.6,
		// so items picked up together don't move in lockstep.
		this.easeMult *= UnityEngine.Random.Range(0.85f, 1.15f);
		this.easeLin *= UnityEngine.Random.Range(0.85f, 1.15f);
		this.targetPosition = base.transform.position;
		this.originalRot = base.transform.rotation;
		this.originalPos = base.transform.position;
		this.spriter = base.GetComponent<SpriteRenderer>();
	}
	private void Start()
	{
	}
	private void Update()
	{
		if (this.held || this.dropping)
		{
			base.transform.position = HQ.EaseVector3(base.transform.position, this.targetPosition, this.easeMult, this.easeLin);
		}
	}
	public void PickUp(Vector3 fromPosition)
	{
		if (this.dropCoroutine != null)
		{
			DegreesWorldRotator.ins.StopCoroutine(this.dropCoroutine);
		}
		this.dropping = false;
		this.pickUpCoroutine = this.PickUp_IEnum(fromPosition);
		base.StartCoroutine(this.pickUpCoroutine);
	}
	private IEnumerator PickUp_IEnum(Vector3 fromPosition)
	{
		// One frame passes before the item snaps to fromPosition; the pickup sound, camera smack
		// and effect wait until it is within 1 unit of its slot.
		yield return null;
		base.transform.position = fromPosition;
		base.transform.rotation = this.originalRot;
		this.spriter.color = Color.white;
		while ((this.targetPosition - base.transform.position).magnitude > 1f)
		{
			yield return null;
		}
		HQ.camController.SmackCamera(Vector2.zero, 1.5f, 0f);
		MultiClipPlayer.ins.PlayPitched(DegreesItemBank.ins.itemGotAudioClip, 1f, 1f);
		PlayerGraphic.ins.gotItemVFX.Play();
		yield break;
	}
	public void Drop(Vector3 toPosition)
	{
		if (this.pickUpCoroutine != null)
		{
			base.StopCoroutine(this.pickUpCoroutine);
		}
		this.dropping = true;
		this.dropCoroutine = this.Drop_IEnum(toPosition);
		DegreesWorldRotator.ins.StartCoroutine(this.dropCoroutine);
	}
	private IEnumerator Drop_IEnum(Vector3 toPosition)
	{
		GameObject myGameObject = base.gameObject;
		// Grey marks an item on its way out; PickUp_IEnum sets the color back to white.
		this.spriter.color = Color.grey;
		this.targetPosition = toPosition;
		while ((base.transform.position - this.targetPosition).magnitude > 1f)
		{
			yield return null;
		}
		HQ.camController.ShakeCamera(Vector2.one * 2f, 0f, 0f);
		// On arrival the item goes back to its position from Awake; clearing dropping stops Update
		// from moving it, provided held was already cleared by the bank.
		base.transform.position = this.originalPos;
		this.dropping = false;
		yield break;
	}
	public void Refresh()
	{
		if (this.spriter == null)
		{
			this.spriter = base.GetComponent<SpriteRenderer>();
		}
		this.spriter.sprite = this.sprite;
	}
}
