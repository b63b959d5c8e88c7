/*
 * Registers itself as HQ.Preloads.Effects on Awake, exposing effect objects and text meshes.
 */
using UnityEngine;

public class EffectsPreloaded : MonoBehaviour
{
    public GameObject[] effects;
    public TextMesh[] textEffects;
    public GameObject tweenEffectParent;

    private void Awake()
    {
        HQ.Preloads.Effects = this;
    }
}
