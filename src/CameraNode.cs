/*
 * Turns a scene camera into a camera pose for a camera controller: during play Awake records the
 * Camera's field of view and switches the camera off, and Activate pushes that zoom onto the bound
 * controller. Activate can also set the controller's follow mode and its zoom and roll easing. In
 * edit mode Awake only sets the camera's depth to -2 and returns. Activate(bool) depends on Start
 * having bound camController first, either the inspector value when overrideCamera is set or
 * HQ.camController.
 */
using System;
using UnityEngine;
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class CameraNode : TargetsNode
{
	/// <summary>
	/// Do_Not_Change leaves the controller's following flag as it was when the node activates.
	/// </summary>
	public enum AdjustCamFollow
	{
		Do_Not_Change,
		Force_Following,
		Force_Notfollowing
	}
	[Header("**Ignore TargetsController at top**")]
	public bool overrideCamera;
	public CameraController camController;
	public CameraNode.AdjustCamFollow adjustCameraFollow;
	[Header("Zoom Settings")]
	public TargetsNode.ChangeEasing changeZoomEasing;
	public float easeMultiplierZoom = 5f;
	public float easeLinearZoom = 2f;
	public bool doActualZoom = true;
	[Header("Roll Settings")]
	public TargetsNode.ChangeEasing changeRollEasing;
	public float easeMultiplierRoll = 5f;
	public float easeLinearRoll = 2f;
	[NonSerialized]
	public Camera cam;
	private float fieldOfView;
	protected virtual char prefix
	{
		get
		{
			return 'c';
		}
	}
	protected virtual void Awake()
	{
		this.cam = base.GetComponent<Camera>();
		// In the editor the camera stays enabled at depth -2 and fieldOfView is not recorded, so
		// it stays at its default of 0.
		if (!Application.isPlaying)
		{
			this.cam.depth = -2f;
			return;
		}
		this.fieldOfView = this.cam.fieldOfView;
		if (this.cam != null)
		{
			// The camera is switched off during play and only its recorded field of view is used.
			this.cam.enabled = false;
		}
	}
	/// <summary>
	/// Takes HQ.camController in Start, once every Awake, the controller's too, has run.
	/// </summary>
	protected virtual void Start()
	{
		if (!this.overrideCamera)
		{
			this.camController = HQ.camController;
		}
		this.targetsController = this.camController;
	}
	protected virtual void LateUpdate()
	{
	}
	public override void Activate()
	{
		base.Activate();
	}
	public override void Activate(bool instantly)
	{
		base.Activate(instantly);
		if (this.adjustCameraFollow == CameraNode.AdjustCamFollow.Force_Following)
		{
			this.camController.following = true;
		}
		else if (this.adjustCameraFollow == CameraNode.AdjustCamFollow.Force_Notfollowing)
		{
			this.camController.following = false;
		}
		// A normal activation only sets targetZoom, which the controller then moves toward, while
		// an instant one applies the zoom through SetZoomInstantly; doActualZoom set to false
		// skips both.
		if (!instantly)
		{
			if (this.doActualZoom)
			{
				this.camController.targetZoom = this.fieldOfView;
			}
		}
		else if (this.doActualZoom)
		{
			this.camController.SetZoomInstantly(this.fieldOfView);
		}
		// Change_To copies this node's easing onto the controller and Reset_To_Original calls the
		// controller's reset; any other value leaves the current easing unchanged.
		if (this.changeZoomEasing == TargetsNode.ChangeEasing.Change_To)
		{
			this.camController.easeMultiplierZoom = this.easeMultiplierZoom;
			this.camController.easeLinearZoom = this.easeLinearZoom;
		}
		else if (this.changeZoomEasing == TargetsNode.ChangeEasing.Reset_To_Original)
		{
			this.camController.ResetZoomEasing();
		}
		if (this.changeRollEasing == TargetsNode.ChangeEasing.Change_To)
		{
			this.camController.easeMultiplierRoll = this.easeMultiplierRoll;
			this.camController.easeLinearRoll = this.easeLinearRoll;
		}
		else if (this.changeRollEasing == TargetsNode.ChangeEasing.Reset_To_Original)
		{
			this.camController.ResetRollEasing();
		}
	}
}
