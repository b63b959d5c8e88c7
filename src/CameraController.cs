using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The controller to be fed variables on how to move and affect the camera it follows.
/// </summary>
/// @ingroup CameraInfluencers
/// @nosubgrouping
public class CameraController : ControlTypeTargets
{
	#region Variables
	// ------------------------------ Variables ------------------------------

	/// The Camera component on the child that the CameraController is manipulating
	public Camera cam;
	/// Any secondary Camera components on any children of this transform. Will be equally easing to cam's settings but not equally affected by shaking.
	public Camera uiCam;

	[Header("General Settings")]
	/// Flatly ignores any Z axis movement of followTargets, to remove any accidental zooming from high-high target Z coordinates.
	public bool ignoreZAxis;

	// ----------------------------- Move Vars -----------------------------
	[Header("Movement Settings")]
	/// Whether or not to ignore easing and instantly transition from position to position.
	[Space (10)]
	public bool snapMovement;
	/// this frame's shake offset applied to the current position (this frame) and taken off the current position at the beginning of every frame calculation. This is to make sure the shaking won't affect the true position values and smoothing functions.
	private Vector3 moveShakeOffset;
	/// Needs to easing to a specific destination and back as the smack causes the two consecutive affects, no snapping for a nice effect. 
	private Vector2 moveSmackOffset = Vector2.zero;
	/// Toggles off easing when the camera is before the smackOffset, otherwise used to start when the camera is returning to resting position. With this active easing will take place until the camera has returned to the default position. 
	private bool moveSmackRecovering = false;

	// ----------------------------- Zoom Vars -----------------------------
	[Header("Zoom Settings")]
	///snapping instantly to the Zoom goal
	public bool snapZoom;
	/// Private in order to make it an accessor for easing which camera is being influenced
	public float targetZoom;
	/// The starting easeMultiplierZoom, so we can set it back to this if a one timer easing applied situation has setting easeMultiplierZoom changed.
	private float originalEaseMultiplierZoom;
	/// The starting easeLinearZoom, so we can set it back to this if a one timer easing applied situation has setting easeLinearZoom changed.
	private float originalEaseLinearZoom;

	[Space (10)]
	[SerializeField]
	/// Same as shake but only serialized for use on easing.
	private float zoomShake = 0f;
	/// this frame's shake offset applied to the current zoom (this frame) and taken off the current position at the beginning of every frame calculation. This is to make sure the shaking won't affect the true position values and smoothing functions.
	private float zoomShakeOffset;
	/// Zoom version of moveSmack.
	[SerializeField]
	private float zoomSmack = 0f;
	/// Zoom version of moveSmackOffset
	private float zoomSmackOffset = 0f;
	/// Zoom version of moveSmackRecovering
	private bool zoomSmackRecovering = false;

	// ----------------------------- Roll Vars -----------------------------
	[Header("Roll Settings")]
	/// snapping instantly to the Roll goal
	public bool snapRoll;
	/// Target camera roll that the Degrees roll grows closer to per frame
	public float targetRoll;
	/// The starting easeMultiplierRoll, so we can set it back to this if a one timer easing applied situation has setting easeMultiplierRoll changed.
	private float originalEaseMultiplierRoll;
	/// The starting easeLinearRoll, so we can set it back to this if a one timer easing applied situation has setting easeLinearRoll changed.
	private float originalEaseLinearRoll;

	/// Same as shake but only serialized for use on easing.
	[SerializeField]
	[Space (10)]
	private float rollShake = 0f;
	/// this frame's shake offset applied to the current position (this frame) and taken off the current position at the beginning of every frame calculation. This is to make sure the shaking won't affect the true position values and smoothing functions.
	private float rollShakeOffset;
	/// Roll version of moveSmack
	[SerializeField]
	private float rollSmack = 0f;
	/// Roll version of moveSmackOffset
	private float rollSmackOffset = 0f;
	/// Roll version of moveSmackRecovering
	private bool rollSmackRecovering = false;

	// -------------------------- Follow Vars --------------------------

	[Header("Follow Settings")]
	/// Whether or not it will be moving towards it's followTargets
	public bool following;
	/// Added to the average position of followTargets
	public Vector3 followOffset;
	/// In addition to weights weight is in addition to being weighted 1. This is in more a bonus that was a number of results from the easingType, which by default is the average of the followTargets
	[Range (0, 60)]
	[Tooltip ("All are at WEIGHT 1, bonus weight by easetype starting at [0], bonus is 0 by [LAST]")]
	public float bonusWeight = 0f; // Per use
	/// Stores its original bonusWeight if it needs to be reset because of the bonusWeight being changed per use of something like TargetNodes sometimes.
	private float originalBonusWeight;
	/// Idea of only applying the weight of the followTargets[0] off of just it for e.x altering the degree direction of a large targets movement because it shoudn't be affecting what it does.	
	[Tooltip ("Only add bonus weight to [0], don't have fall off into other Elements.")]
	public bool onlyOnElement0;
	
	/// the timer that will check when it should be shaking by shakeFrequency
	private float shakeTimer;
	/// true if it is time to shake
	private bool shakeThisFrame;

	/// The amount of X and Y the camera is allowed to shake by in XY movement
	[SerializeField]
	private Vector2 moveShake = Vector2.zero;
	/// The move the camera smacks towards before recovering back to its resting position.
	[SerializeField]
	private Vector2 moveSmack = Vector2.zero;

	/// variables for easing
	/// The easing multiplier used most often to determine the velocity of an object (this.transform.position, etc). This number is multiplied by the original distance and the current by time.DeltaTime. Lighter decrease with greater distance (knockback) / heavier as distance increases (momentum).
	[Space (10)]
	public float easeMultiplierZoom = 5f;
	/// The additive easing used most often to determine the velocity of an object (this.transform.position, etc). This number is subtracted from the per frame end easing result (divided by how many seconds passed this last frame). Lighter decrease with greater distance (ease out) / heavier as distance increases (ease in). This number is inflated (like easeMultiplierZoom) because its difference acts more closely to what velocity should be. Decrease this number if you want if to feel less like an easeOut. Increase this number if it feels too work out.
	public float easeLinearZoom = 2f;

	/// Same as the move easings but applies to roll value.
	[Space (10)]
	public float easeMultiplierRoll = 5f;
	/// Same as the move easings but applies to roll value.
	public float easeLinearRoll = 2f;

	/// The targets this CameraController will follow if followTargets is enabled.
	public List<GameObject> followTargets = new List<GameObject> ();
	/// Whether it is just moving towards the average between the target indices or just [0] of them.
	[Tooltip ("Otherwise always follows followTargets[0]")]
	public bool averageBetweenTargets = true;
	/// What kind of equation should it base the in addition to bonus follow target relevance on (easing multiplier is turned into bonus values).
	public HQ.MathEasing.types weightEasingType = HQ.MathEasing.types.ExpoEaseIn;
	/// This variable decides how accurate it should follow the weight. By default it is 1000 to weights of 0.012, for example, would offer no change in weight. Gets rid of additional decimals past the 3rd.
	private float weightAccuracy = 1000f;

	[Header("Shake Settings")]
	/// The frequency between shakes in seconds. Note: A shakeFrequency of 0.01 means it will show 100 times a second (the maximum frame rate most users get)
	public float shakeFrequency = 0.01f;
	/// the value by which the image will be reduced every frame after being put through the shaking algorithm.
	public float multiplierShakeRecover = 5f;
	/// the value by which the image will move a linear amount (always the same amount independent of distance from resting point) towards resting point (by default Vector2.zero) per second
	public float linearShakeRecovery = 0.1f;
	/// Overrides multiplierShakeRecover while it is not -1. Set back to -1 once all shaking has stopped.
	[Space (10)]
	public float tempMultiplierShakeRecover = -1f;
	/// Same as tempMultiplierShakeRecover except for linearShakeRecovery
	public float tempLinearShakeRecover = -1f;

	// variables for smack
	/// The "instant" knockback from hitting something multiplier
	[Header("Smack Settings")]
	public float smackHitMultiplier = 6f;
	/// The ease towards being centered again after a camera smack multiplier
	public float smackRecoveryMultiplier = 2f;
	#endregion
	#region Enums
	// ----------------------------- Enums -----------------------------

	/// This is to decide whether you want to add to or replace completely the current shake.
	public enum ShakeTypes {
		Add, // Default
		Replace
	}
	#endregion

	// ------------------------------ Functions ------------------------------
	#region Functions
	public override void Awake()
	{
		base.Awake ();

		// DEFAULTS FIX
		if (this.tag == "MainCamera") {
			// The last controller tagged MainCamera to wake becomes HQ.camController.
			// CameraInfluencer and the camera nodes fall back to this in their Start, after
			// every Awake.
			HQ.camController = this;
		}
		
		// Replaces any Camera assigned in the inspector with the first Camera found on this object
		// or its children.
		cam = GetComponentInChildren<Camera> ();

		// Set original easing values to the assigned ones in the editor
		originalEaseMultiplierZoom = easeMultiplierZoom;
		originalEaseLinearZoom = easeLinearZoom;
		originalEaseMultiplierRoll = easeMultiplierRoll;
		originalEaseLinearRoll = easeLinearRoll;
		originalBonusWeight = bonusWeight;

		// Sets target values at the start to the ones at the start...DUH...So the camera doesn't flyby easing when first seen at the start.
		targetPosition = transform.position;
		targetForwardDirection = transform.forward;
		targetUpDirection = transform.up;
        // targetZoom means orthographic size or field of view depending on the camera mode.
        // ZoomUpdate eases both properties toward the same value.
        if (cam.orthographic) {
			targetZoom = cam.orthographicSize;
        } else {
			targetZoom = cam.fieldOfView;
        }
	}

	/// <summary>
	/// Follows the (weighted) followTargets, times the shaking, then applies move, zoom and roll updates. Resets the temporary shake recovery once all shaking has stopped.
	/// </summary>
	public override void LateUpdate () {

		if (following) {
			// Destroyed entries are removed only from the front, so [0] is always valid below.
			// Nulls further down are skipped in the loop instead.
			while (followTargets.Count > 0 && followTargets [0] == null) {
				followTargets.RemoveAt (0);
			}
			if (followTargets.Count > 0) {

				// Used as is when averageBetweenTargets is false.
				targetPosition = followTargets [0].transform.position;

				if (averageBetweenTargets) {
					Vector3 averageFollowTargetPosition = Vector3.zero;
					float weightIncrementer = 0f;
					for (int i = 0; i < followTargets.Count; i++) {
						if (followTargets [i] == null) {
							continue;
						}
						// Every target weighs 1 plus a bonus. With onlyOnElement0, only [0] gets
						// bonusWeight. Otherwise the bonus is scaled by an ease of index i over
						// Count, going from 1 toward 0.
						float bonusWeightMultiplier = 0;
						if (onlyOnElement0 && i == 0) {
							bonusWeightMultiplier = bonusWeight;
						} else if (onlyOnElement0 && i != 0) {
							bonusWeightMultiplier = 0.0f;
						} else if (!onlyOnElement0) {
							bonusWeightMultiplier = bonusWeight * HQ.MathEasing.CalculateEase(weightEasingType, 1, 0, i, followTargets.Count);
						}
                        // Rounded to three decimals by weightAccuracy, e.g. 0.0124 becomes 0.012.
                        float weight = Mathf.Round(bonusWeightMultiplier * weightAccuracy) / weightAccuracy;

						weightIncrementer += (1f + weight);

						// Each position counts (1 + weight) times. The weightAccuracy factor is
						// divided back out below, so it cancels. Example: targets at x=0 and x=10
						// with onlyOnElement0 and bonusWeight 1 give weights 2 and 1, so (0*2 +
						// 10*1) / 3 = 3.33.
						averageFollowTargetPosition += (followTargets [i].transform.position + followTargets [i].transform.position * weight) * weightAccuracy;
					}
					// [0] is never null here, so with non-negative bonus weights the divisor is at
					// least 1.
					targetPosition = averageFollowTargetPosition / (weightIncrementer * weightAccuracy);
				}
				if (following) {
					// The offset is rotated into the rig's facing, so it stays relative to where
					// the rig points.
					targetPosition += transform.rotation * followOffset;

					if (ignoreZAxis) {
						// followOffset.z is zeroed too, so it cannot reappear once ignoreZAxis is
						// turned off.
						targetPosition.z = 0; followOffset.z = 0;
					}
				}
			}
		}

		if (shakeTimer > 0) {
			shakeTimer -= Time.deltaTime;
		}

		// The timer is topped up by shakeFrequency rather than reset, so overshoot carries over.
		// At 60 fps (deltaTime 0.0167) with the default 0.01, it expires every frame and a new
		// shake offset is picked each frame.
		if (shakeTimer <= 0) {
			shakeTimer += this.shakeFrequency;
			shakeThisFrame = true;
		} else {
			shakeThisFrame = false;
		}

		// All three updates read the same shakeThisFrame, so move, zoom and roll re-roll their
		// offsets together.
		MoveUpdate ();
		ZoomUpdate ();
		RollUpdate ();

		// Temporary recovery overrides are dropped only once all three shakes have eased exactly
		// to zero.
		if (moveShake == Vector2.zero && zoomShake == 0f && rollShake == 0f) {
			tempMultiplierShakeRecover = -1f;
			tempLinearShakeRecover = -1f;
		}

		// Called last, so it sees this frame's final targetPosition.
		base.LateUpdate ();
	}

	#region Sets
	/// <summary>
	/// Flatly changes the field of view instantly
	/// </summary>
	/// <param name="fieldOfView">Field of view.</param>
	public void SetZoomInstantly(float fieldOfView) {
		// Only fieldOfView is set here. orthographicSize still eases toward the new targetZoom.
		cam.fieldOfView = fieldOfView;
		targetZoom = fieldOfView;
	}
	#endregion

	#region Resets
	public override void ResetAllEasing() {
		base.ResetAllEasing ();

		ResetZoomEasing ();
		ResetRollEasing ();
	}

	/// <summary>
	/// Sets the single user interrupted easeMultiplierZoom and easeLinearZoom back to their original starting values.
	/// </summary>
	public void ResetZoomEasing() {
		easeMultiplierZoom = originalEaseMultiplierZoom;
		easeLinearZoom = originalEaseLinearZoom;
	}
	/// <summary>
	/// Sets the single user interrupted easeMultiplierRoll and easeLinearRoll back to their original starting values.
	/// </summary>
	public void ResetRollEasing() {
		easeMultiplierRoll = originalEaseMultiplierRoll;
		easeLinearRoll = originalEaseLinearRoll;
	}

	/// <summary>
	/// Resets the follow settings. Calls all reset[thing] follow settings.
	/// </summary>
	public void ResetAllFollowSettings() {
		ResetBonusWeight ();
	}

	/// <summary>
	/// Reset the bonusWeight back to its original bonusWeight on start.
	/// </summary>
	public void ResetBonusWeight() {
		bonusWeight = originalBonusWeight;
	}
	#endregion

	#region Shakes and Smacks
	/// <summary>
	/// Shakes the camera to the inputed move, zoom, and roll. Uses easing to ease towards (ADD) setting. Uses NO rotation.
	/// </summary>
	/// <param name="shakeMove">Shake move.</param>
	/// <param name="shakeZoom">Shake zoom.</param>
	/// <param name="shakeRoll">Shake roll.</param>
	public void ShakeCamera(Vector2 shakeMove, float shakeZoom, float shakeRoll) {
		// -1 means no override; the default recovery rates are used.
		ShakeCamera (shakeMove, shakeZoom, shakeRoll, -1f, -1f, CameraController.ShakeTypes.Add);
	}

	/// <summary>
	/// Shakes the camera to the inputed move, zoom, and roll. Uses easing to ease towards (ADD) setting. Uses NO rotation.
	/// </summary>
	/// <param name="shakeMove">Shake move.</param>
	/// <param name="shakeZoom">Shake zoom.</param>
	/// <param name="shakeRoll">Shake roll.</param>
	/// <param name="shakeType">Whether you want to add or replace the shake offset.</param>
	public void ShakeCamera(Vector2 shakeMove, float shakeZoom, float shakeRoll, CameraController.ShakeTypes shakeType) {
		ShakeCamera (shakeMove, shakeZoom, shakeRoll, -1f, -1f, shakeType);
	}

	/// <summary>
	/// Shakes the camera to the inputed move, zoom, and roll with custom easing. Uses easing to ease towards (ADD) setting. Uses NO rotation.
	/// </summary>
	/// <param name="shakeMove">Shake move.</param>
	/// <param name="shakeZoom">Shake zoom.</param>
	/// <param name="shakeRoll">Shake roll.</param>
	/// <param name="tempRecoveryMultiplier">multiplier easing override.</param>
	/// <param name="tempRecoveryLinear">linear easing override.</param>
	/// <param name="shakeType">Add or replace.</param>
	public void ShakeCamera(Vector2 shakeMove, float shakeZoom, float shakeRoll, float tempRecoveryMultiplier, float tempRecoveryLinear, CameraController.ShakeTypes shakeType) {

		// Add accumulates onto any running shake, while Replace overwrites it. Either way the
		// temporary recovery values are replaced, so passing -1 clears an earlier override.
		if (shakeType == ShakeTypes.Add) {
			moveShake += shakeMove;
			zoomShake += shakeZoom;
			rollShake += shakeRoll;
		} else if (shakeType == ShakeTypes.Replace) {
			moveShake = shakeMove;
			zoomShake = shakeZoom;
			rollShake = shakeRoll;
		}

		tempMultiplierShakeRecover = tempRecoveryMultiplier;
		tempLinearShakeRecover = tempRecoveryLinear;
	}

	/// <summary>
	/// Smacks towards the move, zoom, and roll.
	/// </summary>
	/// <param name="smackMove">From center, move to this move in two directions.</param>
	/// <param name="smackZoom">From 0, zoom amount in and out (+ and -).</param>
	/// <param name="smackRoll">From 0, roll towards specific direction (+ and -).</param>
	public void SmackCamera(Vector2 smackMove, float smackZoom, float smackRoll) {
		// A zero component leaves that channel's current smack untouched. A non-zero one restarts
		// the hit phase from the current offset toward the new goal.
		if (smackMove != Vector2.zero) {
			moveSmackRecovering = false;
			moveSmack = smackMove;
		}
		if (smackZoom != 0f) {
			zoomSmackRecovering = false;
			zoomSmack = smackZoom;
		}
		if (smackRoll != 0f) {
			rollSmackRecovering = false;
			rollSmack = smackRoll;
		}
	}
	#endregion

	#region Updates
	/// <summary>
	/// Sets move offset (shakes), then adds smack on top and recovers.
	/// </summary>
	private void MoveUpdate() {
		// Last frame's shake offset is taken off first and put back below. Without this, the
		// offsets would pile up as drift and skew the position easing.
		transform.position -= moveShakeOffset;
		if (moveShake != Vector2.zero) {
			if (shakeThisFrame) {
				// Each axis gets a random sign and a size between 40% and 100% of moveShake, e.g.
				// x=1 gives 0.4 to 1. The offset is rotated into the camera's view plane.
				moveShakeOffset = cam.transform.rotation * new Vector3 (((UnityEngine.Random.Range (0f, 1f) < 0.5f ? 1 : -1) * UnityEngine.Random.Range (moveShake.x * 0.4f, moveShake.x)), (UnityEngine.Random.Range (0f, 1f) < 0.5f ? 1 : -1) * UnityEngine.Random.Range (moveShake.y * 0.4f, moveShake.y), 0);
			}
			// The shake amplitude decays every frame, while the offset picked above is held until
			// the next shake frame.
			moveShake = HQ.EaseVector2 (moveShake, Vector2.zero, tempMultiplierShakeRecover != -1 ? tempMultiplierShakeRecover : multiplierShakeRecover, tempLinearShakeRecover != -1 ? tempLinearShakeRecover : linearShakeRecovery);
		}
		transform.position += moveShakeOffset;

		if (moveSmack != Vector2.zero) {
			transform.position -= (Vector3)moveSmackOffset;
			if (!moveSmackRecovering) {
				// Recovery starts only once the offset equals moveSmack exactly.
				if (moveSmackOffset != moveSmack) {
					// The hit uses the move easing scaled by smackHitMultiplier (default 6), so it
					// goes out faster than it comes back (smackRecoveryMultiplier, default 2).
					moveSmackOffset = HQ.EaseVector2 (moveSmackOffset, moveSmack, easeMultiplierMove * smackHitMultiplier, easeLinearMove * smackHitMultiplier);
				} else {
					moveSmackRecovering = true; // The CameraController has reached the goal and can start returning
				}
			} else if (moveSmackRecovering) {
				if (moveSmackOffset != Vector2.zero) {
					moveSmackOffset = HQ.EaseVector2 (moveSmackOffset, Vector2.zero, easeMultiplierMove * smackRecoveryMultiplier, easeLinearMove * smackRecoveryMultiplier);
				} else {
					moveSmackRecovering = false; // The CameraController has returned to default position, all smacking is finished.
					// Clearing moveSmack skips this whole block until the next SmackCamera call.
					moveSmack = Vector2.zero;
				}
			}
			transform.position += (Vector3)moveSmackOffset;
		}
	}

	/// <summary>
	/// Sets zoom(in and out) offset (shakes), then adds smack on top and recovers.
	/// </summary>
	private void ZoomUpdate() {
		// Both size and field of view are eased toward targetZoom every frame, whichever mode the
		// camera is in.
		cam.orthographicSize = HQ.EaseFloat (cam.orthographicSize, targetZoom, easeMultiplierZoom, easeLinearZoom);
		cam.fieldOfView = HQ.EaseFloat (cam.fieldOfView, targetZoom, easeMultiplierZoom, easeLinearZoom);

		// The same take-off, re-roll, put-back pattern as the move shake, so the easing above
		// works on the unshaken value.
		cam.orthographicSize -= zoomShakeOffset;
		cam.fieldOfView -= zoomShakeOffset;

		if (zoomShake != 0f) {
			if (shakeThisFrame) {
				zoomShakeOffset = ((UnityEngine.Random.Range (0f, 1f) < 0.5f ? 1 : -1) * UnityEngine.Random.Range (zoomShake * 0.4f, zoomShake));    
			}
			zoomShake = HQ.EaseFloat (zoomShake, 0, tempMultiplierShakeRecover != -1 ? tempMultiplierShakeRecover : multiplierShakeRecover, tempLinearShakeRecover != -1 ? tempLinearShakeRecover : linearShakeRecovery);
		}

		cam.orthographicSize += zoomShakeOffset;
		cam.fieldOfView += zoomShakeOffset;

		if (zoomSmack != 0f) {
			cam.orthographicSize -= zoomSmackOffset;
			cam.fieldOfView -= zoomSmackOffset;
			if (!zoomSmackRecovering) {
				if (zoomSmackOffset != zoomSmack) {
					zoomSmackOffset = HQ.EaseFloat (zoomSmackOffset, zoomSmack, easeMultiplierZoom * smackHitMultiplier, easeLinearZoom * smackHitMultiplier);
				} else {
					zoomSmackRecovering = true; // The CameraController has reached the goal and can start returning
				}
			} else if (zoomSmackRecovering) {
				if (zoomSmackOffset != 0f) {
					zoomSmackOffset = HQ.EaseFloat (zoomSmackOffset, 0f, easeMultiplierZoom * smackRecoveryMultiplier, easeLinearZoom * smackRecoveryMultiplier);
				} else {
					zoomSmackRecovering = false; // The CameraController has returned to default position, all smacking is finished.
					zoomSmack = 0f;
				}
			}
			cam.orthographicSize += zoomSmackOffset;
			cam.fieldOfView += zoomSmackOffset;
		}
	}

	/// <summary>
	/// Sets roll offset (shakes), then adds smack on top and recovers.
	/// </summary>
	private void RollUpdate() {
		
		float rollChange = HQ.SignedAngleBetween (cam.transform.up, Quaternion.AngleAxis (targetRoll, transform.forward) * transform.up, transform.forward);
		

		// Rounded to four decimals so a tiny leftover angle, e.g. 0.00004, counts as settled and
		// the camera stops nudging.
		if (Mathf.Round (rollChange * 10000) / 10000 != 0) {
			// Step = (angle * mult + sign * linear) * deltaTime. Example: 10 degrees, mult 5,
			// linear 2, dt 0.02 gives (50 + 2) * 0.02 = 1.04 degrees.
			float rollKnockback = (rollChange * easeMultiplierRoll + Mathf.Sign (rollChange) * easeLinearRoll) * Time.deltaTime;
			// If the step would pass the target, or snapRoll is set, Z jumps straight to
			// targetRoll.
			if (snapRoll || Mathf.Abs (rollKnockback) > Mathf.Abs (rollChange)) {
				cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, targetRoll);
			} else {
				cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z + rollKnockback);
			}
		}

		// Last frame's roll shake is taken off before a new one is rolled and put back.
		cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z - rollShakeOffset);

		if (rollShake != 0f) {
			if (shakeThisFrame) {
				rollShakeOffset = (UnityEngine.Random.Range (0f, 1f) < 0.5f ? 1 : -1) * UnityEngine.Random.Range (rollShake * 0.4f, rollShake); 
			}
			rollShake = HQ.EaseFloat (rollShake, 0, tempMultiplierShakeRecover != -1 ? tempMultiplierShakeRecover : multiplierShakeRecover, tempLinearShakeRecover != -1 ? tempLinearShakeRecover : linearShakeRecovery);
		}

		cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z + rollShakeOffset);


		if (rollSmack != 0f) {
			cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z - rollSmackOffset);
			if (!rollSmackRecovering) {
				if (rollSmackOffset != rollSmack) {
					rollSmackOffset = HQ.EaseFloat (rollSmackOffset, rollSmack, easeMultiplierRoll * smackHitMultiplier, easeLinearRoll * smackHitMultiplier);
				} else {
					rollSmackRecovering = true; // The CameraController has reached the goal and can start returning
				}
			} else if (rollSmackRecovering) {
				if (rollSmackOffset != 0f) {
					rollSmackOffset = HQ.EaseFloat (rollSmackOffset, 0, easeMultiplierRoll * smackRecoveryMultiplier, easeLinearRoll * smackRecoveryMultiplier);
				} else {
					rollSmackRecovering = false; // The CameraController has returned to default position, all smacking is finished.
					rollSmack = 0f;
				}
			}
			cam.transform.localRotation = Quaternion.Euler (cam.transform.localRotation.eulerAngles.x, cam.transform.localRotation.eulerAngles.y, cam.transform.localRotation.eulerAngles.z + rollSmackOffset);
		}

	}
	#endregion
	#endregion
}
