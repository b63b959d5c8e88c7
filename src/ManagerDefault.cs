/*
 * Boots the game and runs frame-level bookkeeping. Awake registers HQ.managerDefault, loads the
 * previously recorded scene or firstScene, and starts a real-time clock. Each Update measures
 * realDeltaTime from Time.realtimeSinceStartup, which ignores Time.timeScale, and counts down
 * HQ.saveFrameCountDown to flush PlayerPrefs. The first quit request is intercepted so the screen
 * can be blanked and resized before the application actually exits.
 */
using UnityEngine;
using System.Collections;

public class ManagerDefault : MonoBehaviour
{
	public string firstScene;
	public Rect screenPosition;

    public float realDeltaTime;

    float oldRealTime;

    int quitStage = 0;

	void Awake()
	{
		HQ.managerDefault = this;

        // Only an empty previousScene falls back to firstScene.
        if (HQ.previousScene != string.Empty)
        {
            Application.LoadLevel(HQ.previousScene);
        }
        else
        {
            Application.LoadLevel(firstScene);
        }

        RealTimerAwake();
    }

	// Update is called once per frame
	void Update()
	{
        DefaultControls();

        RealTimerUpdate();

        //Await Save
        if (HQ.saveFrameCountDown > 0)
        {
            // Saving is deferred by frames: a countdown of 3 becomes 2, 1, then 0 on the third
            // Update, which is when PlayerPrefs.Save runs; 0 means nothing is pending.
            HQ.saveFrameCountDown--;

            if (HQ.saveFrameCountDown == 0)
            {
                Debug.Log("SAVED TO COMPUTER");
                PlayerPrefs.Save();
            }
        }
    }

    void OnApplicationPause(bool paused)
    {
        // On resume the reference time is reset, so the next realDeltaTime excludes the time spent
        // paused.
        if (!paused) { oldRealTime = Time.realtimeSinceStartup; }
    }

    void DefaultControls()
    {
        
    }

    public void RealTimerOldReset()
    {
        oldRealTime = Time.realtimeSinceStartup;
    }

    void RealTimerAwake()
    {
        RealTimerOldReset();
    }

    void RealTimerUpdate()
    {
        realDeltaTime = Time.realtimeSinceStartup - oldRealTime;

        RealTimerOldReset();
    }

    void OnApplicationQuit()
    {
        // The first quit request is cancelled and handed to QuitRes; once quitStage is 1, the
        // Application.Quit call there goes through.
        if (quitStage == 0)
        {
            Application.CancelQuit();
            
            StartCoroutine(QuitRes());
        }
    }

    IEnumerator QuitRes()
    {
        // A culling mask of 0 renders no layers, so the main camera shows only its black
        // background while the screen size is restored.
        Camera.main.cullingMask = 0;
        Camera.main.backgroundColor = Color.black;

        yield return new WaitForEndOfFrame();

        HQ.ApplyStartupScreenSize();

        quitStage = 1;

        yield return new WaitForEndOfFrame();

        Application.Quit();
    }
}
