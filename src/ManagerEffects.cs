/*
 * Spawns visual effects by cloning preloaded template objects and handles a short freeze of game
 * time. Templates are grouped under PreCreType components beneath
 * HQ.loading.preloadsEffectObjects. Every Gen method resolves a group by its GameObject name, then
 * a template inside it by name, and instantiates it active at a position under a parent. Sleep
 * sets Time.timeScale to 0 and Update restores it using HQ.managerDefault.realDeltaTime, so
 * HQ.loading must be set before Awake and HQ.managerDefault before Update.
 */
using UnityEngine;

public class ManagerEffects : MonoBehaviour
{
	PreCreType[] preCreTypes;
    public GameObject tweenEffectParent;

    public Camera fadeCamera;
    public static FadeScript precreFadeScript;

	bool sleeping = false;
	float sleepTimer = 0;
	float oldTimescale = 0;

	void Awake ()
	{
		HQ.effects = this;

		preCreTypes = HQ.loading.preloadsEffectObjects.GetComponentsInChildren<PreCreType>();
		// The true argument also finds the fade template while it is inactive; it is kept static
		// so GenFade can configure it before each clone.
		precreFadeScript = HQ.loading.preloadsEffectObjects.GetComponentInChildren<FadeScript>(true);
	}
	
	void Start ()
	{
	}

    void OnLevelWasLoaded()
    {
        // The fade camera is parented to the scene's "Main" object when one exists, otherwise it
        // is left at the root.
        GameObject main = GameObject.Find("Main");

        GenPreCre("FadeEffect", "Fade Camera", Vector3.zero, main == null ? null : main.transform);
    }

	// Update is called once per frame
	void Update ()
	{
		if (sleeping)
		{
			// Real time is used because Time.deltaTime stays 0 while timeScale is 0, so the timer
			// would never run down. For example, Sleep(0.1f) at 60 frames per second restores the
			// time scale after about six frames.
			if (sleepTimer > 0) { sleepTimer -= HQ.managerDefault.realDeltaTime; }

			if (sleepTimer <= 0)
			{
				sleeping = false;
				sleepTimer = 0;
				Time.timeScale = oldTimescale;
			}
		}
	}

	public void Sleep(float duration)
	{
		// A second Sleep while sleeping is ignored: the duration is not extended, and the saved
		// time scale stays the one from before the first call.
		if (!sleeping)
		{
			sleeping = true;
			sleepTimer = duration;
			oldTimescale = Time.timeScale;
			Time.timeScale = 0;
		}
	}

	public Effect GenMiscEffect(string effectName, Vector3 position)
	{
		return GenWorldEffect("MiscEffect", effectName, position);
	}

    public FadeScript GenFade(FadeScript.Type fadeType, float duration, float delay_post, HQ.MathEasing.types easeType)
    {
        // This overload uses no pre-delay and a fixed starting HSVMaterial.
        return GenFade(fadeType, duration, 0, delay_post, new HSVMaterial(0, 1, -3), easeType);
    }

    public FadeScript GenFade(FadeScript.Type fadeType, float duration, float delay_pre, float delay_post, HSVMaterial startingHSV, HQ.MathEasing.types easeType)
    {
        // Sets the shared static template before cloning, so the clone starts with these settings;
        // fadeCamera must already be assigned.
        precreFadeScript.SetHSV(fadeType, duration, easeType, startingHSV);

        // The 0.15 offset is along world +Z, not along the camera's facing.
        FadeScript preCre = GenPreCre("FadeEffect", "Fade_Normal", fadeCamera.transform.position + Vector3.forward * 0.15f, fadeCamera.transform).GetComponent<FadeScript>();

        preCre.gameObject.SetActive(true);
        preCre.transform.parent = fadeCamera.transform;
        preCre.delay_pre = delay_pre;
        preCre.delay_post = delay_post;

        return preCre;
    }

    public TextMesh GenTextEffect(string textEffectName, string text, Vector3 position)
    {
        // Text and world effects go under the scene object named "Effects", which is looked up on
        // every call.
        TextMesh textMesh = GenPreCre("TextEffect", textEffectName, position, GameObject.Find("Effects").transform).GetComponent<TextMesh>();
        textMesh.text = text;

        return textMesh;
    }

    public Effect GenWorldEffect(string worldEffectType, string worldEffectName, Vector3 position)
    {
        GameObject preCre = GenPreCre(worldEffectType, worldEffectName, position, GameObject.Find("Effects").transform);
        Effect effect = preCre.GetComponent<Effect>();

        // A clone without an Effect component is still created and stays in the scene; null is
        // returned after the error.
        if (effect == null) { Debug.LogError("Effect being created that does not have 'Effect' attached"); }

        return effect;
    }

	GameObject GenPreCre(string preCreTypeName, string preCreName, Vector3 position, Transform parent)
	{
		GameObject preCre = GetPreCreatedObject(GetPreCreTypeOf(preCreTypeName), preCreName);

		// The clone takes the template's rotation; assigning transform.parent afterwards keeps its
		// world position and rotation.
		GameObject clone = (GameObject)Instantiate(preCre, position, preCre.transform.rotation);
		clone.SetActive(true);
		clone.transform.parent = parent;
		return clone;
	}
	
	GameObject GetPreCreatedObject(PreCreType preCreType, string preCreName)
	{
		for (int i = 0; i < preCreType.preCres.Length; i++)
		{
			if (preCreType.preCres[i].name == preCreName) 
			{
				return preCreType.preCres[i];
			}
		}
		
		Debug.LogError("No " + preCreType.typeName + " found called " + preCreName);
		
		return null;
	}
	
	PreCreType GetPreCreTypeOf(string typeName)
	{
		for (int i = 0; i < preCreTypes.Length; i++)
		{
			// Matching uses the component's GameObject name, not its typeName field, which only
			// appears in error messages.
			if (preCreTypes[i].name == typeName)
			{
				return preCreTypes[i];
			}
		}
		
		Debug.LogError("No PreCreType found called " + typeName);
		
		return null;
	}
}
