/*
 * A changer that also fades a stroke outline on its child sprite. Change grows the material's
 * _strokeSize to 0.1, and UnChange shrinks it to 0.
 */
using System.Collections;
using UnityEngine;

public class NpcGlowChanger : NpcChanger
{
    private IEnumerator glowCoroutine;
    private float glowStrokeSize = 0.1f;

    public override void Change()
    {
        base.Change();
        this.ChangeGlow(false);
    }

    public override void UnChange()
    {
        base.UnChange();
        this.ChangeGlow(true);
    }

    private void ChangeGlow(bool stopGlow)
    {
        if (this.glowCoroutine != null)
        {
            // The fade runs on the level manager, and starting a new fade stops the old one, so
            // the two directions never run together.
            DegreesLevelManager.ins.StopCoroutine(this.glowCoroutine);
        }
        this.glowCoroutine = this.ChangeGlow_IEnum(stopGlow);
        DegreesLevelManager.ins.StartCoroutine(this.glowCoroutine);
    }

    private IEnumerator ChangeGlow_IEnum(bool stopGlow)
    {
        SpriteRenderer srend = base.GetComponentInChildren<SpriteRenderer>();
        int i = 0;
        // Capped at 1000 frames, after which the exact target value is set.
        while (i < 1000 && srend != null)
        {
            // Reading material gives this renderer its own material instance, so only this
            // sprite's stroke changes.
            float newStrokeSize = HQ.EaseFloat(srend.material.GetFloat("_strokeSize"), stopGlow ? 0f : this.glowStrokeSize, 1f, 0.1f);
            srend.material.SetFloat("_strokeSize", newStrokeSize);
            if (stopGlow && newStrokeSize <= 0f)
            {
                break;
            }
            if (!stopGlow && newStrokeSize >= this.glowStrokeSize)
            {
                break;
            }
            yield return null;
            i++;
        }
        if (srend != null)
        {
            srend.material.SetFloat("_strokeSize", stopGlow ? 0f : this.glowStrokeSize);
        }
        yield break;
    }
}
