/*
 * Copies the wanted aspect ratio from another AspectUtility, then runs the base Start as a
 * coroutine.
 */
using UnityEngine;
public class MimicAspectUtility : AspectUtility
{
	public AspectUtility targetAspectUtility;
	public new void Start()
	{
		this._wantedAspectRatio = this.targetAspectUtility._wantedAspectRatio;
		base.StartCoroutine(base.Start());
	}
	private void Update()
	{
	}
}
