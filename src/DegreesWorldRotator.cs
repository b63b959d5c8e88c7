/*
 * Turns this object, the world, around the player. Update gathers keyboard axes and mouse drags
 * into rotationVelocity, and it also handles dialogue range and death. FixedUpdate clamps that
 * velocity by the player's distance, applies it and damps it. On a death, Update rewinds to the
 * rotation and player position saved at the end of the previous frame and reverses the velocity,
 * so the world bounces back. With no input, FixedUpdate eases the rotation toward the nearest
 * quarter turn about Y. RotateToCoroutine runs a scripted two-phase turn and sets rotating, which
 * Update reads before it asks for a checkpoint turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DegreesWorldRotator : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. IsPlayerEnabled and other scripts reach this instance through it, so Awake
    /// must run before they use it.
    /// </summary>
    public static DegreesWorldRotator ins;
    private List<GameObject> blocks;
    [Header("Player")]
    public GameObject playerContainer;
    public DegreesPlayer player;
    /// <summary>
    /// These hold the rotation and player position saved at the end of each Update. They are the
    /// rewind point when the player dies on the next frame.
    /// </summary>
    private Quaternion previousRotation = Quaternion.identity;
    private Vector3 previousPlayerPosition = Vector3.zero;
    private Vector3 camPositionGame = new Vector3(0f, 0f, -250f);
    private Vector3 camPositionBlackScreen = new Vector3(10000f, 0f, -250f);
    public float yawPerSecond = 15f;
    public float pitchPerSecond = 15f;
    public float rollPerSecond = 15f;
    public float yawPerMousePixel = 0.3f;
    public float pitchPerMousePixel = -0.3f;
    public float rollPerMouseDegree = 0.3f;
    [HideInInspector]
    public Vector3 rotationVelocity = new Vector3();
    private float rotationVelocityMultiplierFPS = 60f;
    public float rotationMaximum = 15f;
    /// <summary>
    /// The fraction of velocity left after one second. A value of 0.01 gives a factor of about
    /// 0.912 per 0.02 s step.
    /// </summary>
    public float rotationDamping = 0.01f;
    public float rotationDampingAfterDeath = 0.01f;
    /// <summary>
    /// Compared against the squared magnitude of the velocity, not its length.
    /// </summary>
    public float rotationVelocityMinimum = 0.001f;
    public bool rotating;
    private IEnumerator rotationCoroutine;
    /// <summary>
    /// Set on enable, so the first frame with a button held uses the current cursor as its anchor
    /// instead of turning by pixels moved while disabled.
    /// </summary>
    private bool noLastMouse;
    private Vector3 lastMouse;
    private Vector3 lastMouseRMB;
    /// <summary>
    /// Replaced by the world rotation only once that rotation is more than 8 degrees away from it.
    /// </summary>
    private Quaternion lastClick = Quaternion.identity;
    /// <summary>
    /// True from the first dead frame until the player is alive again. It makes the rewind run once
    /// per death and keeps FixedUpdate applying the bounce even below rotationVelocityMinimum.
    /// </summary>
    private bool deadFlip;
    /// <summary>
    /// Starts at 0.5 seconds after a death. A further death inside that window counts as a repeat
    /// instead of resetting deathRepetitions.
    /// </summary>
    private float diedInTheLastSecond;
    private int deathRepetitions;
    private bool allowedToSnap;
    /// <summary>
    /// Lerp factor from 0 to 1 for the quarter-turn snap. It grows while allowedToSnap is true and
    /// decays afterwards.
    /// </summary>
    private float snappingStrength;
    private float resetProgress;
    private float resetSpeed;
    private Quaternion resetStartingQuaternion;
    private Quaternion homeRot;
    private Vector3 playerHomePos;
    private Vector3 camHomePos;
    private float camHomeSize;

    public static bool IsPlayerEnabled()
    {
        return DegreesWorldRotator.ins.player.GetComponent<DegreesPlayer>().enabled;
    }

    public void ResetPlayer()
    {
        Quaternion homeRotation = homeRot;
        base.transform.rotation = homeRotation;
        lastClick = homeRotation;
        player.transform.localPosition = playerHomePos;
        player.transform.position = playerHomePos;
        player.gameObject.SetActive(true);
        Debug.Log(playerHomePos);
        // Both drag anchors move to the cursor, so the next drag frame adds no turn from stale
        // positions.
        lastMouse = (lastMouseRMB = Input.mousePosition);
    }

    private void Awake()
    {
        DegreesWorldRotator.ins = this;
        playerHomePos = player.transform.localPosition;
        camHomeSize = Camera.main.orthographicSize;
    }

    private void OnEnable()
    {
        noLastMouse = true;
    }

    private void Start()
    {
    }

    private void Update()
    {
        // The container is held at identity world rotation at the start of every frame, and again
        // in the death rewind.
        playerContainer.transform.rotation = Quaternion.identity;
        DegreesDialogueRunner dialogRunner = DegreesDialogManager.ins.dialogRunner;
        if (dialogRunner.isDialogueRunning)
        {
            GameObject dialogueSource = dialogRunner.GetDialogueSource();
            if (dialogueSource != null)
            {
                // A dialogue that was already showing last frame is cut off by pressing up, left
                // or right.
                if (DialogueUI.ins.inDialogLastFrame && (HQ.controls.playerUp.IsDown() || HQ.controls.playerLeft.IsDown() || HQ.controls.playerRight.IsDown()))
                {
                    dialogRunner.StopDialogue();
                }
                // Projects the player-to-speaker offset onto the camera's right and up axes and
                // drops the depth part, so only on-screen separation counts.
                Vector3 screenOffset = Vector3.Dot(dialogueSource.transform.position - player.transform.position, HQ.camController.cam.transform.right) * HQ.camController.cam.transform.right + Vector3.Dot(dialogueSource.transform.position - player.transform.position, HQ.camController.cam.transform.up) * HQ.camController.cam.transform.up;
                // This is a squared distance: the dialogue stops once the speaker is more than
                // about 52.9 units away on screen.
                if (screenOffset.sqrMagnitude > 2800f)
                {
                    dialogRunner.StopDialogue();
                }
            }
        }
        // A disabled player means a return to the checkpoint. Dialogue stops, and unless a
        // scripted turn is running, the level manager is asked for one. Without a level manager,
        // the player is re-centred and re-enabled instead.
        if (!player.enabled)
        {
            // Nothing pulls the checkpoint turn toward a right angle on its way.
            allowedToSnap = false;
            snappingStrength = 0f;
            if (dialogRunner.isDialogueRunning)
            {
                dialogRunner.StopDialogue();
            }
            if (!DegreesWorldRotator.ins.rotating)
            {
                if (DegreesLevelManager.ins != null)
                {
                    DegreesLevelManager.ins.RotateToCheckpoint();
                }
                else
                {
                    player.transform.localPosition = Vector3.zero;
                    player.enabled = true;
                }
            }
        }
        else
        {
            if (player.dead)
            {
                // player.dead stays true over several frames, and deadFlip makes this block run
                // only once per death.
                if (!deadFlip)
                {
                    deadFlip = true;
                    diedInTheLastSecond = 0.5f;
                    deathRepetitions++;
                    base.transform.rotation = previousRotation;
                    playerContainer.transform.rotation = Quaternion.identity;
                    player.transform.position = previousPlayerPosition;
                    // Each quick repeat bounces back weaker. Repeat 1 reverses at factor 1.0,
                    // repeat 2 at 0.95 and repeat 5 at 0.80. From repeat 6 on, the factor stays at
                    // about 0.75.
                    if (deathRepetitions < 6)
                    {
                        rotationVelocity *= -(1.05f - deathRepetitions * 0.05f);
                    }
                    else
                    {
                        rotationVelocity *= -0.74999994f;
                    }
                }
            }
            else
            {
                // The repeat count survives only while the 0.5 s window after the last death
                // lasts. Once it runs out, the next living frame resets the count.
                if (diedInTheLastSecond > 0f)
                {
                    diedInTheLastSecond -= Time.deltaTime;
                }
                else
                {
                    deathRepetitions = 0;
                }
                deadFlip = false;
                Vector3 rotationInput = Vector3.zero;
                // Keys add degrees per second scaled by frame time: up/down pitch about -X,
                // right/left yaw about -Y, and counterclockwise/clockwise roll about +Z.
                rotationInput += (HQ.controls.worldUp.GetAxis() - HQ.controls.worldDown.GetAxis()) * pitchPerSecond * Time.deltaTime * -Vector3.right + (HQ.controls.worldRight.GetAxis() - HQ.controls.worldLeft.GetAxis()) * yawPerSecond * Time.deltaTime * -Vector3.up + (HQ.controls.worldCCW.GetAxis() - HQ.controls.worldCW.GetAxis()) * rollPerSecond * Time.deltaTime * Vector3.forward;
                if (Input.GetMouseButton(0))
                {
                    // A fresh press, or the first frame after enabling, anchors the drag at the
                    // cursor, so this frame adds nothing.
                    if (Input.GetMouseButtonDown(0) || noLastMouse)
                    {
                        lastMouse = Input.mousePosition;
                        noLastMouse = false;
                    }
                    Vector3 mousePosition = Input.mousePosition;
                    // Vertical pixels drive pitch and horizontal pixels drive yaw. For example, a
                    // 10-pixel drag to the right adds 3 to the yaw velocity with the default 0.3.
                    rotationInput += new Vector3(pitchPerMousePixel * (mousePosition.y - lastMouse.y), yawPerMousePixel * (mousePosition.x - lastMouse.x));
                    lastMouse = mousePosition;
                }
                if (Input.GetMouseButton(1))
                {
                    if (Input.GetMouseButtonDown(1) || noLastMouse)
                    {
                        lastMouseRMB = Input.mousePosition;
                        noLastMouse = false;
                    }
                    Vector3 mousePositionRMB = Input.mousePosition;
                    Vector3 screenCenter = new Vector3(Screen.width / 2, Screen.height / 2);
                    Vector3 lhs = lastMouseRMB - screenCenter;
                    Vector3 rhs = mousePositionRMB - screenCenter;
                    // Roll is the signed angle swept around the screen centre, with the sign taken
                    // from the cross product. Moving from (100,0) to (0,100) relative to the
                    // centre gives +90, which adds 27 with the default 0.3.
                    float rollAngle = Vector3.Angle(lhs, rhs) * ((Vector3.Cross(lhs, rhs).z >= 0f) ? 1f : -1f);
                    rotationInput += Vector3.forward * rollPerMouseDegree * rollAngle;
                    lastMouseRMB = mousePositionRMB;
                }
                if (rotationInput != Vector3.zero)
                {
                    rotationVelocity += rotationInput;
                }
                // Snapping is allowed only on a living frame with no turning input. A dead frame
                // leaves the previous value.
                allowedToSnap = rotationInput == Vector3.zero;
            }
        }
        // Saved after any rewind, so a death on the next frame restores this frame's state.
        previousRotation = base.transform.rotation;
        previousPlayerPosition = player.transform.position;
        if (Quaternion.Angle(base.transform.rotation, lastClick) > 8f)
        {
            lastClick = base.transform.rotation;
        }
    }

    private void FixedUpdate()
    {
        // The snap runs while allowed, and also while strength is still decaying after input
        // resumes.
        if (allowedToSnap || snappingStrength > 0f)
        {
            for (int i = 0; i < 4; i++)
            {
                // The candidates are 0, 90, 180 and 270 degrees of yaw, with no pitch or roll.
                Quaternion snapRotation = Quaternion.Euler(0f, 90 * i, 0f);
                if (allowedToSnap)
                {
                    // This sits inside the loop, so strength grows four times per step. At 0.02 s
                    // it gains about 0.00133 per step and reaches 1 after 15 s without input.
                    snappingStrength += Time.fixedDeltaTime / 60f;
                    if (snappingStrength > 1f)
                    {
                        snappingStrength = 1f;
                    }
                }
                // Quaternion.Angle measures the whole rotation, so pitch and roll must also be
                // small before a candidate within 10 degrees pulls.
                if (Quaternion.Angle(base.transform.rotation, snapRotation) < 10f)
                {
                    base.transform.rotation = Quaternion.Lerp(base.transform.rotation, snapRotation, snappingStrength);
                }
            }
        }
        if (!allowedToSnap && snappingStrength > 0f)
        {
            // Decays geometrically plus a fixed drop. At 0.02 s, a strength of 0.5 falls to 0.446
            // in one step.
            snappingStrength = snappingStrength * 0.9f - Time.fixedDeltaTime / 5f;
            if (snappingStrength < 0f)
            {
                snappingStrength = 0f;
            }
        }
        // deadFlip keeps the bounce running even when the reversed velocity is below the minimum.
        if (rotationVelocity.sqrMagnitude >= rotationVelocityMinimum || deadFlip)
        {
            float absX = Mathf.Abs(player.transform.position.x);
            float absY = Mathf.Abs(player.transform.position.y);
            float absZ = Mathf.Abs(player.transform.position.z);
            // Each axis limit falls as the player moves away from that axis. With rotationMaximum
            // 15 and the player at y = 150, z = 0, maxX is 15 × 150 / 300 = 7.5.
            float maxX = rotationMaximum * 150f / (150f + Mathf.Max(absY, absZ));
            float maxY = rotationMaximum * 150f / (150f + Mathf.Max(absX, absZ));
            float maxZ = rotationMaximum * 150f / (150f + Mathf.Max(absY, absX));
            rotationVelocity = new Vector3(Mathf.Clamp(rotationVelocity.x, -maxX, maxX), Mathf.Clamp(rotationVelocity.y, -maxY, maxY), Mathf.Clamp(rotationVelocity.z, -maxZ, maxZ));
            float multiplier = rotationVelocityMultiplierFPS;
            // Multiplying on the left applies the turn about world axes, not the world's own axes.
            base.transform.rotation = Quaternion.Euler(rotationVelocity * multiplier * Time.fixedDeltaTime) * base.transform.rotation;
            if (deadFlip)
            {
                // Raising the damping to the power fixedDeltaTime makes the decay per second
                // independent of the step length.
                rotationVelocity *= Mathf.Pow(rotationDampingAfterDeath, Time.fixedDeltaTime);
            }
            else
            {
                rotationVelocity *= Mathf.Pow(rotationDamping, Time.fixedDeltaTime);
            }
        }
        else
        {
            // Below the minimum, the velocity keeps decaying but is not applied.
            rotationVelocity *= Mathf.Pow(rotationDamping, Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Stops any earlier scripted turn so only one coroutine drives the transform, then yields
    /// until the new one ends.
    /// </summary>
    public IEnumerator RotateToCoroutine(Quaternion rotation, bool toCheckPoint, float totalDuration)
    {
        if (rotationCoroutine != null)
        {
            base.StopCoroutine(rotationCoroutine);
        }
        rotationCoroutine = RotateTo_IEnum(rotation, toCheckPoint, totalDuration);
        yield return base.StartCoroutine(rotationCoroutine);
        yield break;
    }

    private IEnumerator RotateTo_IEnum(Quaternion rotation, bool toCheckPoint, float totalDuration)
    {
        rotating = true;
        float rotationDuration = totalDuration / 2f;
        Quaternion startRotation = base.transform.rotation;
        // Phase one compares the start rotation with the target that keeps the start's own yaw,
        // leaving only pitch and roll to remove. That angle, clamped to 0–30 degrees, can shorten
        // the phase below half of totalDuration.
        float alignmentAngleDifference = Quaternion.Angle(startRotation, Quaternion.Euler(rotation.eulerAngles.x, startRotation.eulerAngles.y, rotation.eulerAngles.z));
        rotationDuration = Mathf.Min(rotationDuration, HQ.MathEasing.ExpoEaseOut(0.05f, rotationDuration, Mathf.Clamp(Mathf.Abs(alignmentAngleDifference), 0f, 30f), 30f));
        float timer = 0f;
        while (timer < rotationDuration)
        {
            Quaternion lerpAlignment = Quaternion.Lerp(startRotation, rotation, HQ.MathEasing.SineEaseInOut(0f, 1f, timer, rotationDuration));
            // Only the eased X and Z Euler angles are applied and the current yaw is kept, so this
            // phase tilts without turning about Y.
            base.transform.rotation = Quaternion.Euler(lerpAlignment.eulerAngles.x, base.transform.rotation.eulerAngles.y, lerpAlignment.eulerAngles.z);
            yield return null;
            timer += Time.deltaTime;
        }
        float previousAngleSum = 0f;
        float movementInDegrees = 0f;
        if (!toCheckPoint)
        {
            movementInDegrees = 0f;
        }
        else
        {
            // Each scene forward to the checkpoint is a quarter turn.
            movementInDegrees = DegreesLevelManager.ins.GetScenesForwardToCheckpoint() * 90f;
        }
        // Subtracts the current yaw's remainder by 90, so the turn ends on a quarter-turn angle.
        // With HQ.Mod as a non-negative remainder, two scenes from a yaw of 100 gives 180 + 0 − 10
        // = 170, ending at 270.
        movementInDegrees += (HQ.Mod(movementInDegrees, 90f) - HQ.Mod(base.transform.rotation.eulerAngles.y, 90f));
        rotationDuration = totalDuration / 2f;
        rotationDuration = Mathf.Min(rotationDuration, HQ.MathEasing.ExpoEaseOut(0.5f, rotationDuration, Mathf.Clamp(Mathf.Abs(movementInDegrees), 0f, 30f), 30f));
        timer = 0f;
        while (timer < rotationDuration)
        {
            // Only the increment since the last frame is applied about world up, so the summed
            // increments follow the eased curve toward movementInDegrees.
            float newAngle = HQ.MathEasing.SineEaseInOut(0f, movementInDegrees, timer, rotationDuration);
            float angle = newAngle - previousAngleSum;
            previousAngleSum = newAngle;
            base.transform.rotation = Quaternion.AngleAxis(angle, Vector3.up) * base.transform.rotation;
            yield return null;
            timer += Time.deltaTime;
        }
        rotating = false;
        yield break;
    }
}
