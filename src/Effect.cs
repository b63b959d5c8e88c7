using UnityEngine;

/// <summary>
/// Marks a preloaded object as a world effect, so ManagerEffects can check its clones.
/// </summary>
public class Effect : MonoBehaviour
{
}
