/*
 * Eases one Light's colour and intensity from their current values to configured targets over
 * changeDuration. It can also hand this object's position and orientation to a ControlTypeTargets
 * component on that light. Activate first copies the transform and any selected easing settings
 * onto that component, then starts the fade coroutine. Ticking activateManually in the Inspector
 * runs Activate once from Update.
 */
using UnityEngine;
using System.Collections;

public class LightNode : MonoBehaviour
{
    public bool activateManually;

    [Header("Light")]
    public Light lightObject;

    [Header("New Light Settings")]
    public Color newLightColour;
    public float newIntensity;

    [Space(10)]
    public float changeDuration;
    public HQ.MathEasing.types easeType;

    [Header("Movement Settings")]
    public bool applyMyPosAndRot;
    [Space(10)]
    public bool changeMoveEasing = true;
    public float easeMultiplierMove = 5f;
    public float easeLinearMove = 1f;
    [Space(10)]
    public bool changeRotEasing = true;
    public float easeMultiplierRot = 5f;
    public float easeLinearRot = 1f;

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
            // Reset so the Inspector checkbox fires Activate once rather than every frame.
            activateManually = false;
        }
    }

    public void Activate()
    {
        if (applyMyPosAndRot)
        {
            // The movement targets live on the light's own ControlTypeTargets; this node only
            // writes them.
            ControlTypeTargets controlTypeTargets = lightObject.GetComponent<ControlTypeTargets>();

            if (controlTypeTargets != null)
            {
                controlTypeTargets.targetPosition = transform.position;
                controlTypeTargets.targetForwardDirection = transform.forward;
                controlTypeTargets.targetUpDirection = transform.up;

                // Each easing pair is copied only when its flag is set, leaving the light's
                // existing move or rotation easing untouched otherwise.
                if (changeMoveEasing)
                {
                    controlTypeTargets.easeMultiplierMove = easeMultiplierMove;
                    controlTypeTargets.easeLinearMove = easeLinearMove;
                }

                if (changeRotEasing)
                {
                    controlTypeTargets.easeMultiplierRot = easeMultiplierRot;
                    controlTypeTargets.easeLinearRot = easeLinearRot;
                }

            }
            else
            {
                // A missing ControlTypeTargets is only logged; the colour and intensity fade below
                // still starts.
                Debug.LogError("No Control Type Targets on light " + lightObject.name);
            }
        }

        StartCoroutine(Activate_IEnum());
    }

    IEnumerator Activate_IEnum()
    {
        Color originalColour = lightObject.color;
        float originalIntensity = lightObject.intensity;

        // The timer grows after the yield, so the first frame uses timer 0; a changeDuration of 0
        // skips the loop and the final assignments apply the new values at once.
        float timer = 0;
        while (timer < changeDuration)
        {
            lightObject.intensity = HQ.MathEasing.CalculateEase(easeType, originalIntensity, newIntensity, timer, changeDuration);
            lightObject.color = new Color(HQ.MathEasing.CalculateEase(easeType, originalColour.r, newLightColour.r, timer, changeDuration),
                HQ.MathEasing.CalculateEase(easeType, originalColour.g, newLightColour.g, timer, changeDuration),
                HQ.MathEasing.CalculateEase(easeType, originalColour.b, newLightColour.b, timer, changeDuration));

            yield return null;

            timer += Time.deltaTime;
        }

        // The final assignments cover the remainder when the last eased frame falls short of
        // changeDuration. newLightColour is applied whole, including the alpha that the eased
        // Color above fixes at 1.
        lightObject.intensity = newIntensity;
        lightObject.color = newLightColour;
    }
}
