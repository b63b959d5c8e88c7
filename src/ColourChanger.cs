/*
 * Tweens a set of named colour properties on one shared material from their current values to
 * per-entry target colours, then snaps to the exact targets. Activate starts a coroutine that
 * records the starting colours and writes eased values once per frame until changeDuration has
 * elapsed. Ticking activateManually in the Inspector runs the same path once from Update.
 */
using UnityEngine;
using System.Collections;

public class ColourChanger : MonoBehaviour
{
    public bool activateManually;

    [Header("Material")]
    public Material targetMaterial;

    [Space(10)]
    public MatColourChange[] colourChanges;

    [Header("Colour Change")]
    public float changeDuration = 1;
    public HQ.MathEasing.types easeType = HQ.MathEasing.types.ExpoEaseOut;


    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
        if (activateManually)
        {
            Activate();
            // Clearing the flag right after starting makes the checkbox a one-shot trigger instead
            // of launching a new coroutine every frame.
            activateManually = false;
        }
    }

    public void Activate()
    {
        StartCoroutine(Activate_IEnum());
    }

    IEnumerator Activate_IEnum()
    {
        //Get originalColours
        System.Collections.Generic.List<Color> originalColours = new System.Collections.Generic.List<Color>();
        for (int i = 0; i < colourChanges.Length; i++)
        {
            // Starting colours are read once, in colourChanges order, so index i pairs each
            // original with its target in the loop below.
            originalColours.Add(targetMaterial.GetColor(colourChanges[i].colourName));
        }

        float timer = 0;
        while (timer < changeDuration)
        {
            //go from origin to target
            for (int i = 0; i < colourChanges.Length; i++)
            {
                // The three-argument Color constructor sets alpha to 1, so alpha is not eased;
                // only the final snap writes the target's alpha.
                targetMaterial.SetColor(colourChanges[i].colourName, new Color(HQ.MathEasing.CalculateEase(easeType, originalColours[i].r, colourChanges[i].newColour.r, timer, changeDuration),
                    HQ.MathEasing.CalculateEase(easeType, originalColours[i].g, colourChanges[i].newColour.g, timer, changeDuration),
                    HQ.MathEasing.CalculateEase(easeType, originalColours[i].b, colourChanges[i].newColour.b, timer, changeDuration)));
            }

            yield return null;

            // Time advances after the yield, so the first frame writes the timer-0 value; with
            // changeDuration 0 the loop never runs and the colours jump straight to their targets.
            timer += Time.deltaTime;
        }

        //Snap to targets
        for (int i = 0; i < colourChanges.Length; i++)
        {
            targetMaterial.SetColor(colourChanges[i].colourName, colourChanges[i].newColour);
        }
    }

    [System.Serializable]
    public struct MatColourChange
    {
        public string colourName;
        public Color newColour;
    }
}
