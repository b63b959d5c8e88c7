using UnityEngine;
using System.Collections;

/// <summary>
/// Eases its renderer's material between startingHSV and no shift, waits, then removes itself.
/// Settings come from SetHSV on the template before cloning and the delays set on the clone.
/// </summary>
public class FadeScript : MonoBehaviour
{
	/// FadeIn eases from startingHSV to no shift; FadeOut eases from no shift to startingHSV.
	public enum Type
	{
		FadeIn,
		FadeOut
	}

	public Type fadeType;
	public float duration;
	public HQ.MathEasing.types easeType;
	public HSVMaterial startingHSV = new HSVMaterial(0, 0, 0);

	public float delay_pre;
	public float delay_post;

	public void SetHSV(Type fadeType, float duration, HQ.MathEasing.types easeType, HSVMaterial startingHSV)
	{
		this.fadeType = fadeType;
		this.duration = duration;
		this.easeType = easeType;
		this.startingHSV = startingHSV;
	}

	/// <summary>
	/// Runs from Start rather than Awake, so delays set right after cloning are already in place.
	/// </summary>
	IEnumerator Start()
	{
		Material material = GetComponent<Renderer>().material;

		bool fadingIn = fadeType == Type.FadeIn;
		HSVMaterial none = new HSVMaterial(0, 0, 0);
		HSVMaterial from = fadingIn ? startingHSV : none;
		HSVMaterial to = fadingIn ? none : startingHSV;

		// The starting look is shown during the pre-delay too, so nothing flashes before the fade.
		ApplyHSV(material, from.h, from.s, from.v);

		if (delay_pre > 0) { yield return new WaitForSeconds(delay_pre); }

		float timer = 0;
		while (timer < duration)
		{
			ApplyHSV(material,
				HQ.MathEasing.CalculateEase(easeType, from.h, to.h, timer, duration),
				HQ.MathEasing.CalculateEase(easeType, from.s, to.s, timer, duration),
				HQ.MathEasing.CalculateEase(easeType, from.v, to.v, timer, duration));

			yield return null;

			timer += Time.deltaTime;
		}

		ApplyHSV(material, to.h, to.s, to.v);

		if (delay_post > 0) { yield return new WaitForSeconds(delay_post); }

		Destroy(gameObject);
	}

	void ApplyHSV(Material material, float h, float s, float v)
	{
		material.SetFloat("_Hue", h);
		material.SetFloat("_Saturation", s);
		material.SetFloat("_Value", v);
	}
}
