using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Drives the player's CleanMover from input, bumps bumpers on contact, and dies while touching a
/// kill block or stuck in a solid; a fall death disables it until the level manager revives it.
/// </summary>
public class DegreesPlayer : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the last instance to wake wins.
	/// </summary>
	public static DegreesPlayer ins;
	[HideInInspector]
	public CleanMover cleanmover;
	[HideInInspector]
	public GameObject graphic;
	public bool dead;
	public bool deathLooping;
	public AudioClip reviveAudioClip;
	/// <summary>
	/// Bumpers touched on the last fixed step, so each contact bumps only when it begins.
	/// </summary>
	private HashSet<DegreesBumper> touchedBumpers = new HashSet<DegreesBumper>();
	private void Awake()
	{
		DegreesPlayer.ins = this;
		this.cleanmover = base.GetComponent<CleanMover>();
		this.graphic = base.transform.Find("graphic").gameObject;
	}
	/// <summary>
	/// The mover runs only while this is enabled and alive, so a disabled player (loading or a
	/// fall death) stays where it is.
	/// </summary>
	private void OnEnable()
	{
		this.cleanmover.enabled = !this.dead;
	}
	private void OnDisable()
	{
		this.cleanmover.SendInputH(0f);
		this.cleanmover.SendInputHoldJump(false);
		this.cleanmover.SendInputJump(false);
		this.cleanmover.enabled = false;
	}
	private void Update()
	{
		if (this.dead)
		{
			this.cleanmover.SendInputH(0f);
			this.cleanmover.SendInputHoldJump(false);
			return;
		}
		float inputRightMinusLeft = Mathf.Clamp(HQ.controls.playerRight.GetAxis() - HQ.controls.playerLeft.GetAxis(), -1f, 1f);
		this.cleanmover.SendInputH(inputRightMinusLeft);
		if (inputRightMinusLeft != 0f)
		{
			this.graphic.transform.localScale = new Vector3((inputRightMinusLeft < 0f) ? -1f : 1f, this.graphic.transform.localScale.y, this.graphic.transform.localScale.z);
		}
		this.cleanmover.SendInputHoldJump(HQ.controls.playerUp.IsHeld());
		if (HQ.controls.playerUp.IsDown())
		{
			this.cleanmover.SendInputJump(true);
		}
	}
	private void FixedUpdate()
	{
		// The body is tested from below over 4 units back into itself, as in PlayerAnimator: any
		// kill block or solid inside it kills, and clearing both revives.
		bool killed = this.cleanmover.TestCollision(3, -4f, 3, LayerMask.GetMask("KillBlock")) || this.cleanmover.TestCollision(3, -4f, 3, LayerMask.GetMask("Solid"));
		if (killed != this.dead)
		{
			this.SetDead(killed);
		}
		if (this.dead)
		{
			this.touchedBumpers.Clear();
			return;
		}
		this.CheckBumpers();
	}
	private void SetDead(bool isDead)
	{
		this.dead = isDead;
		this.cleanmover.SetVelocityX(0f);
		this.cleanmover.SetVelocityY(0f);
		this.cleanmover.SendInputJump(false);
		this.cleanmover.enabled = !isDead;
	}
	/// <summary>
	/// Looks one pixel out on every side. A bumper newly touched is bumped and throws the player
	/// straight back from that side at its bumpPower; one still touched from last step is left
	/// alone.
	/// </summary>
	private void CheckBumpers()
	{
		HashSet<DegreesBumper> touching = new HashSet<DegreesBumper>();
		float distance = this.cleanmover.pixelSize;
		for (int dir = 0; dir < 4; dir++)
		{
			this.cleanmover.StartCollectingCollisions();
			this.cleanmover.TestCollision(dir, distance, 3, Physics2D.AllLayers);
			GameObject[] hits = this.cleanmover.StopCollectingCollisions();
			for (int i = 0; i < hits.Length; i++)
			{
				DegreesBumper bumper = hits[i].GetComponent<DegreesBumper>();
				if (bumper == null || bumper.gameObject == base.gameObject || touching.Contains(bumper))
				{
					continue;
				}
				touching.Add(bumper);
				if (this.touchedBumpers.Contains(bumper))
				{
					continue;
				}
				switch (dir)
				{
				case 0:
					this.cleanmover.SetVelocityX(-bumper.bumpPower);
					break;
				case 1:
					this.cleanmover.SetVelocityY(-bumper.bumpPower);
					break;
				case 2:
					this.cleanmover.SetVelocityX(bumper.bumpPower);
					break;
				default:
					this.cleanmover.SetVelocityY(bumper.bumpPower);
					break;
				}
				bumper.BumpedByPlayer();
			}
		}
		this.touchedBumpers = touching;
	}
	/// <summary>
	/// Stays dead and disabled until Revive; the world rotator sees the disabled player and turns
	/// back to the checkpoint.
	/// </summary>
	public void KilledByFalling()
	{
		this.SetDead(true);
		base.enabled = false;
	}
	/// <summary>
	/// Puts the player at rest at localPosition, alive and enabled, with the trailing visuals
	/// snapped along.
	/// </summary>
	public void Revive(Vector3 localPosition)
	{
		base.transform.localPosition = localPosition;
		this.touchedBumpers.Clear();
		this.SetDead(false);
		base.enabled = true;
		SecondaryVisMover[] secondaryVisMovers = this.graphic.GetComponentsInChildren<SecondaryVisMover>();
		for (int i = 0; i < secondaryVisMovers.Length; i++)
		{
			secondaryVisMovers[i].MoveInstantly();
		}
	}
}
