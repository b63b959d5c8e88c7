using UnityEngine;

/// <summary>
/// A pose that, once activated, becomes the targets of its ControlTypeTargets (this node's
/// position, forward and up).
/// </summary>
public class TargetsNode : MonoBehaviour
{
	public enum ChangeEasing
	{
		Do_Nothing,
		Change_To,
		Reset_To_Original
	}
	public ControlTypeTargets targetsController;
	public bool doActualMove = true;
	/// <summary>
	/// Eased activation; goes through the virtual Activate(bool), so overrides of it run too.
	/// </summary>
	public virtual void Activate()
	{
		this.Activate(false);
	}
	/// <summary>
	/// When doActualMove is set, hands this node's pose to targetsController as its targets; when
	/// instantly is also set, the controller's transform jumps to the pose as well.
	/// </summary>
	public virtual void Activate(bool instantly)
	{
		if (!this.doActualMove)
		{
			return;
		}
		this.targetsController.targetPosition = base.transform.position;
		this.targetsController.targetForwardDirection = base.transform.forward;
		this.targetsController.targetUpDirection = base.transform.up;
		if (instantly)
		{
			this.targetsController.transform.position = base.transform.position;
			this.targetsController.transform.rotation = base.transform.rotation;
		}
	}
}
