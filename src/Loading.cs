/*
 * Registers itself as HQ.loading on Awake, holding the preload objects.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
    public GameObject preloadsObject;
    public GameObject preloadsEffectObjects;

    private void Awake()
    {
        HQ.loading = this;
    }
}
