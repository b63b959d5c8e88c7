/*
 * Eases a UI element's anchored position toward targetAnchoredPos every frame through
 * HQ.EaseVector2. movingToTarget reports whether the position changed since the previous frame.
 */
using UnityEngine;
using System.Collections;

public class UIBaby : MonoBehaviour
{
    public RectTransform rectT;
    Vector2 oldAnchoredPos;

    [Header("Movement Settings")]
    public Vector2 targetAnchoredPos;

    public bool movingToTarget;
    IEnumerator stoppedMovingCheck;

    public float easeMultiplier = 4;
    public float easeLinear = 2;

    void Awake()
    {
        rectT = transform as RectTransform;
    }

	// Update is called once per frame
	void Update ()
    {
	    // Unity's Vector2 equality is approximate, so easing stops once the position is within a
	    // tiny distance of the target.
	    if (rectT.anchoredPosition != targetAnchoredPos)
        {
            rectT.anchoredPosition = HQ.EaseVector2(rectT.anchoredPosition, targetAnchoredPos, easeMultiplier, easeLinear);
        }

        //Check if still moving
        if (rectT.anchoredPosition == oldAnchoredPos)
        {
            movingToTarget = false;
        }
        else
        {
            movingToTarget = true;
        }

        oldAnchoredPos = rectT.anchoredPosition;
	}

    IEnumerator FinishedMoving()
    {
        bool stillMoving = false;

        // Checks up to five times, 0.01 s apart; any mismatch with the target leaves
        // movingToTarget unchanged.
        for (int i = 0; i < 5; i++)
        {
            if (targetAnchoredPos != rectT.anchoredPosition)
            {
                stillMoving = true;
                break;
            }

            yield return new WaitForSeconds(0.01f);
        }

        if (!stillMoving)
        {
            movingToTarget = false;
        }
    }
}
