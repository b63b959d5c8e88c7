using UnityEngine;
using System.Collections;

/// <summary>
/// Letterboxes (or pillarboxes) its camera to _wantedAspectRatio with a centred viewport rect.
/// </summary>
public class AspectUtility : MonoBehaviour
{
	/// Width over height, e.g. 16:9 is 1.7778.
	public float _wantedAspectRatio = 16f / 9f;
	/// <summary>
	/// Fits the camera now and once more a frame later, when a screen size changed during
	/// startup has been applied.
	/// </summary>
	public IEnumerator Start()
	{
		Camera cam = base.GetComponent<Camera>();
		this.FitCamera(cam);
		yield return null;
		this.FitCamera(cam);
	}
	private void FitCamera(Camera cam)
	{
		float screenAspect = (float)Screen.width / Screen.height;
		if (screenAspect > this._wantedAspectRatio)
		{
			// Wider screen: bars left and right.
			float width = this._wantedAspectRatio / screenAspect;
			cam.rect = new Rect((1f - width) / 2f, 0f, width, 1f);
		}
		else
		{
			// Taller screen: bars top and bottom.
			float height = screenAspect / this._wantedAspectRatio;
			cam.rect = new Rect(0f, (1f - height) / 2f, 1f, height);
		}
	}
}
