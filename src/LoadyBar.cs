/*
 * Shows a loading screen with a progress bar and two floating figures, a player and a moon.
 * StartLoading hides the player, disables the level manager, world rotator and camera controller,
 * and resets the bar and figures. SetLoadProgress grows the bar, and Update turns each frame's
 * progress change into figure spin. FinishLoading sends both figures toward endPos and restores
 * gameplay once they pass it.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoadyBar : MonoBehaviour
{
    public Transform emptyBar;
    public Transform fullBar;
    /// <summary>
    /// Only the full bar is shown. Its scale is moved between the two captured scales.
    /// </summary>
    private Transform bar;
    private Vector3 emptyScale;
    private Vector3 fullScale;
    private float progress;
    private float oldProgress;
    private float progressDelta;
    private bool finishedLoading;
    private bool finishedForPlayer;
    private bool finishedForMoon;
    public AudioClip doneLoadingSound;
    [Header("Pretty Transforms")]
    public Transform playerFloating;
    private float playerAngle;
    public Transform moonFloating;
    private float moonOrbitAngle;
    private float moonAngle;
    public Transform playerFollow;
    public Transform moonFollow;
    public Transform endPos;

    private void Awake()
    {
        this.emptyScale = this.emptyBar.localScale;
        this.fullScale = this.fullBar.localScale;
        this.emptyBar.gameObject.SetActive(false);
        this.fullBar.gameObject.SetActive(true);
        this.bar = this.fullBar;
    }

    public void SetLoadProgress(float progress)
    {
        this.progress = progress;
        // Eased with a cosine curve: progress 0 gives the empty scale, 0.5 gives halfway and 1
        // gives the full scale, with slow change near both ends.
        this.bar.localScale = Vector3.Lerp(this.emptyScale, this.fullScale, Mathf.InverseLerp(-1f, 1f, -Mathf.Cos(progress * Mathf.PI)));
    }

    public void StartLoading()
    {
        // FinishLoading turns these back on in reverse order.
        DegreesPlayer.ins.gameObject.SetActive(false);
        DegreesLevelManager.ins.enabled = false;
        DegreesWorldRotator.ins.enabled = false;
        HQ.camController.enabled = false;
        base.gameObject.SetActive(true);
        this.bar.localScale = this.emptyScale;
        this.progress = this.oldProgress = 0f;
        this.finishedLoading = this.finishedForPlayer = this.finishedForMoon = false;
        // Each loading screen starts both figures at random angles.
        this.playerAngle = UnityEngine.Random.value * 360f;
        this.moonOrbitAngle = UnityEngine.Random.value * 360f;
        this.moonAngle = UnityEngine.Random.value * 360f;
    }

    public IEnumerator FinishLoading()
    {
        this.finishedLoading = true;
        // The player figure is released 0.15 s after loading ends and the moon 0.125 s after that,
        // so they leave one after the other.
        yield return new WaitForSeconds(0.15f);
        this.finishedForPlayer = true;
        yield return new WaitForSeconds(0.125f);
        this.finishedForMoon = true;
        float timer = 0f;
        // Waits until both figures are at or right of endPos in x, for at most about 4 s.
        while (timer < 4f)
        {
            if (this.playerFloating.transform.position.x >= this.endPos.transform.position.x && this.moonFloating.transform.position.x >= this.endPos.transform.position.x)
            {
                break;
            }
            yield return null;
            timer += Time.deltaTime;
        }
        base.gameObject.SetActive(false);
        HQ.camController.enabled = true;
        DegreesWorldRotator.ins.enabled = true;
        DegreesLevelManager.ins.enabled = true;
        DegreesPlayer.ins.gameObject.SetActive(true);
        if (this.doneLoadingSound != null)
        {
            // Played at pitch 1 and half volume through the shared clip pool.
            MultiClipPlayer.ins.PlayPitched(this.doneLoadingSound, 1f, 0.5f);
        }
        yield break;
    }

    private void Update()
    {
        if (!this.finishedLoading)
        {
            // Frozen once loading finishes, so the figures keep spinning at their last rate.
            this.progressDelta = this.progress - this.oldProgress;
        }
        if (this.progress < 0.95f)
        {
            // Eases toward the follow target, or toward endPos once released, while keeping the
            // figure's own z.
            Vector3 playerPosition = HQ.EaseVector3(this.playerFloating.transform.position, this.finishedForPlayer ? this.endPos.transform.position : this.playerFollow.transform.position, 3f, 16f, Time.deltaTime);
            playerPosition.z = this.playerFloating.transform.position.z;
            this.playerFloating.transform.position = playerPosition;
        }
        else
        {
            // Past 95% progress, the figure drifts right and slightly up at a fixed speed instead.
            this.playerFloating.transform.position += (Vector3.right * 52f + Vector3.up * 7f) * Time.deltaTime;
        }
        // Base spin of −10 degrees per second, plus 720 degrees over the whole progress range. The
        // moon gets −20 and 360.
        this.playerAngle += Time.deltaTime * -10f + this.progressDelta * 720f;
        this.moonAngle += Time.deltaTime * -20f + this.progressDelta * 360f;
        this.playerFloating.transform.localRotation = Quaternion.Euler(0f, 0f, this.playerAngle);
        if (this.progress < 0.95f)
        {
            Vector3 moonPosition = HQ.EaseVector3(this.moonFloating.transform.position, this.finishedForMoon ? this.endPos.transform.position : this.moonFollow.transform.position, 4f, 15f, Time.deltaTime);
            moonPosition.z = this.moonFloating.transform.position.z;
            this.moonFloating.transform.position = moonPosition;
        }
        else
        {
            this.moonFloating.transform.position += (Vector3.right * 45f + Vector3.down * 4f) * Time.deltaTime;
        }
        this.moonFloating.transform.localRotation = Quaternion.Euler(0f, 0f, this.moonAngle);
        this.oldProgress = this.progress;
    }
}
