/*
 * Drives the main camera's zoom and follow targets each frame and handles the player falling out
 * of view. On the frame dialogue starts or ends it switches between a tight framing of talker,
 * player and dialog box and a wider framing of the world rotator. Zoom then widens from the
 * preferred value toward maxZoom as the player or dialog box rises above the camera. Yarn commands
 * SHAKE and SHAKECUSTOM shake the camera by named size or exact amounts.
 */
using System;
using UnityEngine;
public class DegreesCameraManager : MonoBehaviour
{
	private float maxZoom = 225f;
	private float zoomNormal = 125f;
	private float zoomDialog = 50f;
	private float preferredZoom;
	private DegreesPlayer player;
	private void Awake()
	{
		this.preferredZoom = this.zoomNormal;
	}
	private void Start()
	{
	}
	private void Update()
	{
		if (this.player == null)
		{
			this.player = DegreesWorldRotator.ins.player;
		}
		if (HQ.camController != null)
		{
			// Only the edge frames act, found by comparing inDialog with inDialogLastFrame, so the
			// follow lists are rebuilt once per change rather than every frame.
			if (DialogueUI.ins.inDialog && !DialogueUI.ins.inDialogLastFrame)
			{
				this.preferredZoom = this.zoomDialog;
				HQ.camController.following = true;
				HQ.camController.followTargets.Clear();
				HQ.camController.followTargets.Add(DialogueUI.ins.talkerObject);
				HQ.camController.followTargets.Add(DialogueUI.ins.playerObject);
				HQ.camController.followTargets.Add(DialogueUI.ins.dialogContainer.gameObject);
			}
			else if (!DialogueUI.ins.inDialog && DialogueUI.ins.inDialogLastFrame)
			{
				this.preferredZoom = this.zoomNormal;
				HQ.camController.following = true;
				HQ.camController.followTargets.Clear();
				HQ.camController.followTargets.Add(DegreesWorldRotator.ins.gameObject);
			}
			float playerViewHeight = Mathf.Abs(this.player.transform.position.y) + 20f;
			// The dialog box top counts only while its container is active; otherwise this is -15
			// and the player height decides.
			float dialogueViewHeight = (DialogueUI.ins.dialogContainer.gameObject.activeInHierarchy ? Mathf.Abs(Mathf.Max(DialogueUI.ins.dcTopLeft.position.y, DialogueUI.ins.dcTopRight.position.y)) : 0f) - 15f;
			float preferredZoom = this.preferredZoom;
			// With preferredZoom 125 and the camera at y 0, a player at y 130 gives 150,
			// InverseLerp(100, 200, 150) = 0.5, and a target of 175; the next line moves only 10%
			// of the way from the current size, for example from 125 to 130.
			float target = Mathf.Lerp(preferredZoom, this.maxZoom, Mathf.InverseLerp(preferredZoom - 25f, this.maxZoom - 25f, Mathf.Max(playerViewHeight, dialogueViewHeight) - HQ.camController.cam.transform.position.y));
			HQ.camController.targetZoom = Mathf.Lerp(Camera.main.orthographicSize, target, 0.1f);
			// Below -225 the player counts as fallen: it is killed, or when deathLooping is set it
			// is mirrored to the same height above zero and its secondary visuals are snapped so
			// they do not trail across the jump.
			if (this.player.transform.position.y < -this.maxZoom && !this.player.dead)
			{
				if (!this.player.deathLooping)
				{
					this.player.KilledByFalling();
				}
				else
				{
					this.player.transform.position = new Vector3(this.player.transform.position.x, -this.player.transform.position.y, this.player.transform.position.z);
					HQ.camController.SmackCamera(new Vector2(this.player.cleanmover.GetVelocityX(), this.player.cleanmover.GetVelocityY()), 0f, 0f);
					SecondaryVisMover[] secondaryVisMovers = this.player.graphic.GetComponentsInChildren<SecondaryVisMover>();
					for (int i = 0; i < secondaryVisMovers.Length; i++)
					{
						secondaryVisMovers[i].MoveInstantly();
					}
				}
			}
		}
	}
	[Yarn.Unity.YarnCommand("SHAKE")]
	public void Shake(string size)
	{
		// The text is lower-cased first, so "Tiny" and "T" both match; a size not listed does
		// nothing.
		switch (size.ToLower())
		{
		case "tiny":
		case "t":
			this.Shake("1", "1");
			break;
		case "small":
		case "s":
			this.Shake("3", "3");
			break;
		case "medium":
		case "m":
			this.Shake("6", "6");
			break;
		case "large":
		case "l":
		case "big":
		case "b":
			this.Shake("20", "20");
			break;
		}
	}
	[Yarn.Unity.YarnCommand("SHAKECUSTOM")]
	public void Shake(string x, string y)
	{
		// float.Parse throws when the text is not a number.
		HQ.camController.ShakeCamera(new Vector2(float.Parse(x), float.Parse(y)), 0f, 0f);
	}
}
