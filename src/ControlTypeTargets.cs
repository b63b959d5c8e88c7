using UnityEngine;

/// <summary>
/// Eases its transform every LateUpdate toward a target position and a target facing (forward and
/// up), which nodes and controllers feed it.
/// </summary>
public class ControlTypeTargets : MonoBehaviour
{
	/// Where the transform eases its position to.
	public Vector3 targetPosition;
	/// The forward direction the transform eases its rotation to.
	public Vector3 targetForwardDirection;
	/// The up direction the transform eases its rotation to.
	public Vector3 targetUpDirection;

	/// Per second, the share of the remaining distance moved (see HQ.EaseVector3).
	public float easeMultiplierMove = 5f;
	/// Per second, the distance moved on top of the multiplied share.
	public float easeLinearMove = 2f;

	/// Per second, the share of the remaining angle turned.
	public float easeMultiplierRot = 5f;
	/// Per second, the degrees turned on top of the multiplied share.
	public float easeLinearRot = 2f;

	/// The easings set in the editor, restored by ResetAllEasing.
	private float originalEaseMultiplierMove;
	private float originalEaseLinearMove;
	private float originalEaseMultiplierRot;
	private float originalEaseLinearRot;

	/// <summary>
	/// Takes the current pose as the targets, so nothing moves until told to, and remembers the
	/// easings as the originals.
	/// </summary>
	public virtual void Awake()
	{
		targetPosition = transform.position;
		targetForwardDirection = transform.forward;
		targetUpDirection = transform.up;

		originalEaseMultiplierMove = easeMultiplierMove;
		originalEaseLinearMove = easeLinearMove;
		originalEaseMultiplierRot = easeMultiplierRot;
		originalEaseLinearRot = easeLinearRot;
	}

	/// <summary>
	/// One easing step of the position toward targetPosition and of the rotation toward the
	/// target forward and up directions.
	/// </summary>
	public virtual void LateUpdate()
	{
		transform.position = HQ.EaseVector3(transform.position, targetPosition, easeMultiplierMove, easeLinearMove);

		// A zero forward has no facing to turn to, so the rotation is left alone.
		if (targetForwardDirection == Vector3.zero) {
			return;
		}

		Quaternion targetRotation = Quaternion.LookRotation(targetForwardDirection, targetUpDirection);
		float angle = Quaternion.Angle(transform.rotation, targetRotation);
		float step = (angle * easeMultiplierRot + easeLinearRot) * Time.deltaTime;

		// Like the HQ easings, it lands exactly on the target once the step would reach it.
		if (step >= angle) {
			transform.rotation = targetRotation;
		} else {
			transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, step);
		}
	}

	/// <summary>
	/// Sets the move and rotation easings back to the values they had on Awake.
	/// </summary>
	public virtual void ResetAllEasing()
	{
		easeMultiplierMove = originalEaseMultiplierMove;
		easeLinearMove = originalEaseLinearMove;
		easeMultiplierRot = originalEaseMultiplierRot;
		easeLinearRot = originalEaseLinearRot;
	}
}
