using UnityEngine;

/// @defgroup CameraInfluencers
/// @brief Contains the Base camera controller, the influencers that spin off from those bases and the nodes that control those influencers. See Camera Influencers demo folder.
/// @ingroup Camera
/// <summary>
/// CameraNode for a CameraInfluencer. In the editor it automatically adds a TargetsNode component to its gameObject if none is there.
/// </summary>
/// @ingroup CameraInfluencers
/// @nosubgrouping
[ExecuteInEditMode]
public class CameraInfluencerNode : CameraNode
{
	/// Found on Awake and assigned onto cameraInfluencer.targetsControl.
	private TargetsNode targetsNode;

	// Influencer settings
	[Header ("Override Influencer?")]
	/// Whether or not to use a diferent CameraInfluencer.
	public bool overrideInfluencer;
	/// The CameraInfluencer to use for this CameraInfluencerNode.
	public CameraInfluencer cameraInfluencer;

	[Header ("Influencer Settings")]
	// Value to change when influencer is chosen
	/// Changes camController.bonusWeight if not Do_Nothing, to value declared.
	public TargetsNode.ChangeEasing changeBonusWeight;
	/// The value to change camController.bonusWeight to if changeBonusWeight is not Do_Nothing.
	public int bonusWeight;

	/// 'i' for Influencer.
	override protected char prefix
	{
		get { return 'i'; }
	}

	/// <summary>
	/// Finds targetsNode.
	/// </summary>
	override protected void Awake ()
	{
		base.Awake ();

		// With ExecuteInEditMode, Awake also runs in the editor, where the lookups below are
		// skipped.
		if (!Application.isPlaying) {
			return;
		}

		// FindTargetsComponent
		TargetsNode[] targetsNodes = GetComponents<TargetsNode>();
		for (int i = 0; i < targetsNodes.Length; i++) {
			// The exact type check skips types derived from TargetsNode. If several match, the
			// last one wins.
			if (targetsNodes[i] != this && targetsNodes[i].GetType() == typeof(TargetsNode)) {
				targetsNode = targetsNodes[i];
			}
		}
	}

	/// <summary>
	/// Finds cameraInfluencer if not assigned by the user and sets the targetsNode's targetsController.
	/// </summary>
	override protected void Start ()
	{
		base.Start ();

		if (!Application.isPlaying) {
			return;
		}

		if (cameraInfluencer == null) {
			// HQ.camInfluencer is set only by an influencer tagged MainCamera in its own Awake,
			// which has run by Start, as has the influencer's lookup of its targetsControl.
			cameraInfluencer = HQ.camInfluencer;
		}
		// cameraInfluencer must be assigned to something
		targetsNode.targetsController = cameraInfluencer.targetsControl;


	}

	override protected void LateUpdate ()
	{
		base.LateUpdate ();

		if (!Application.isPlaying) {
			// doActualMove is kept false in edit mode.
			if (doActualMove) {
				doActualMove = false;
			}

			// Checks for TargetsNode components and makes sure one exists periodically in the editor
			TargetsNode[] targetsNodes = GetComponents<TargetsNode>();
			// Only this node itself was found
			if (targetsNodes.Length == 1) {
				gameObject.AddComponent<TargetsNode> ();
			} else {
				bool foundOneNotSelf = false;
				for(int i = 0; i < targetsNodes.Length; i++) {
					// A component of a derived type does not count, so a plain TargetsNode is
					// still added next to it.
					if (targetsNodes[i] != this && targetsNodes[i].GetType() == typeof(TargetsNode)) {
						foundOneNotSelf = true;
						break;
					}
				}
				if (!foundOneNotSelf) {
					gameObject.AddComponent<TargetsNode> ();
				}
			}
		}
	}

	/// <summary>
	/// Triggers an smooth transition from the previous CameraNode (or none) to this influencer. Also changes camController.bonusWeight if the user wants to.
	/// </summary>
	public override void Activate ()
	{
		// bonusWeight is changed before the base and targets activations run.
		InfluencerChange ();
		base.Activate ();
		targetsNode.Activate ();
	}

	/// <summary>
	/// Triggers an influencer setting change, base activation and where the cameraMove variables are assigned and the targetsMove variables are assigned.
	/// </summary>
	/// <param name="instantly">Ignore travel time and transition follow value settings.</param>
	public override void Activate (bool instantly)
	{
		InfluencerChange ();
		if (instantly) {
			// doActualMove is set only for the length of base.Activate, then cleared.
			doActualMove = true;
		}
		base.Activate (instantly);

		if (instantly) {
			doActualMove = false;
		}
		targetsNode.Activate (instantly);
	}

	/// <summary>
	/// Changes things about the camController such as bonusWeight.
	/// </summary>
	private void InfluencerChange() {
		if (changeBonusWeight == TargetsNode.ChangeEasing.Change_To) {
			// The int is written straight into the float bonusWeight, with no clamp to the
			// inspector's 0 to 60 range.
			camController.bonusWeight = bonusWeight;
		} else if (changeBonusWeight == TargetsNode.ChangeEasing.Reset_To_Original) {
			// Restores the value captured in CameraController.Awake.
			camController.ResetBonusWeight ();
		}
	}

}
