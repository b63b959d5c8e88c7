using UnityEngine;
/// <summary>
/// A part of the player's graphic that lags behind: it keeps its world position when the parent
/// moves and eases back to its resting place under the parent.
/// </summary>
public class SecondaryVisMover : MonoBehaviour
{
	private Vector3 restLocalPosition;
	private Vector3 lastPosition;
	private float easeMult = 10f;
	private float easeLin = 10f;
	private void Awake()
	{
		this.restLocalPosition = base.transform.localPosition;
		this.lastPosition = base.transform.position;
	}
	/// <summary>
	/// Snaps on enable, so time spent inactive is not trailed across.
	/// </summary>
	private void OnEnable()
	{
		this.MoveInstantly();
	}
	private void LateUpdate()
	{
		// Left where it was last frame, then eased one step back toward its resting place.
		base.transform.position = this.lastPosition;
		base.transform.localPosition = HQ.EaseVector3(base.transform.localPosition, this.restLocalPosition, this.easeMult, this.easeLin);
		this.lastPosition = base.transform.position;
	}
	public void MoveInstantly()
	{
		base.transform.localPosition = this.restLocalPosition;
		this.lastPosition = base.transform.position;
	}
}
