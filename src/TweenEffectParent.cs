/*
 * Only stores a local position value and has no behaviour of its own.
 */
using UnityEngine;

public class TweenEffectParent : MonoBehaviour
{
    public Vector3 originalLocalPosition;
}
