/*
 * Registers itself as HQ.Preloads.Game on Awake.
 */
using UnityEngine;

public class GamePreloaded : MonoBehaviour
{
    private void Awake()
    {
        HQ.Preloads.Game = this;
    }
}
