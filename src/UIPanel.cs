/*
 * Sizes and positions a RectTransform as fractions of the screen, easing toward the result during
 * play and snapping to it in the editor. Each Update computes the size from size, optionally
 * capped in pixels. It then places the panel at the screen fraction chosen by currentPosition plus
 * half its current size.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIPanel : MonoBehaviour
{
    protected Canvas canvas;
    public RectTransform rectT;

    [Header("Panel Settings")]
    public bool ignoreScreenAspect;
    public bool useCapSize;

    [Space(10)]
    public int currentPosition;
    public Vector2[] positionIncrements_scnPrc;
    Vector2 targetPosition;

    public Vector2 size = new Vector2(0.5f, 0.5f);
    public Vector2 capSize_pxls = new Vector2(500, 500);

    [Header("Movement Settings")]
    public float easeMultiplier = 6;
    public float easeLinear = 2;

    protected virtual void Awake()
    {
        rectT = transform as RectTransform;
        canvas = GetComponentInParent<Canvas>();
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        Vector2 sizeToUse;

        // The cap's height is recomputed every frame from its width, so the capped panel keeps the
        // uncapped aspect. For example, size 0.5×0.5 on 1920×1080 with cap width 500 gives y = 500
        // × 1 × 1080/1920 = 281.25, so 960×540 is capped to 500×281.25, both 16:9.
        capSize_pxls.y = capSize_pxls.x * (size.y / size.x) * ((float)Screen.height / Screen.width);
        sizeToUse = new Vector2(Screen.width * size.x, Screen.height * size.y);

        if (useCapSize)
        {
            sizeToUse = new Vector2(Mathf.Min(capSize_pxls.x, Screen.width * size.x), Mathf.Min(capSize_pxls.y, Screen.height * size.y));
        }

        //Apply Size
        if (Application.isPlaying)
        {
            // Width and height each ease separately from the current rect size toward the target
            // on every frame.
            rectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, HQ.EaseFloat(rectT.rect.width, sizeToUse.x, easeMultiplier, easeLinear));
            rectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, HQ.EaseFloat(rectT.rect.height, sizeToUse.y, easeMultiplier, easeLinear));
        }
        else
        {
            rectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeToUse.x);
            rectT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeToUse.y);
        }

        //Apply Position
        if (Application.isPlaying)
        {
            // An empty positionIncrements_scnPrc makes the offset 0; otherwise currentPosition
            // must be a valid index. sizeDelta is read after this frame's resize, so the half-size
            // offset follows the eased size.
            targetPosition = new Vector2(Screen.width * (positionIncrements_scnPrc.Length > 0 ? positionIncrements_scnPrc[currentPosition].x : 0) + rectT.sizeDelta.x / 2, Screen.height * (positionIncrements_scnPrc.Length > 0 ? positionIncrements_scnPrc[currentPosition].y : 0) + rectT.sizeDelta.y / 2);

            rectT.anchoredPosition = HQ.EaseVector2(rectT.anchoredPosition, targetPosition, easeMultiplier, easeLinear);
        }
        else
        {
            // Same formula as above, applied directly so the editor shows the final layout.
            rectT.anchoredPosition = new Vector2(Screen.width * (positionIncrements_scnPrc.Length > 0 ? positionIncrements_scnPrc[currentPosition].x : 0) + rectT.sizeDelta.x / 2, Screen.height * (positionIncrements_scnPrc.Length > 0 ? positionIncrements_scnPrc[currentPosition].y : 0) + rectT.sizeDelta.y / 2);
        }
    }
}
