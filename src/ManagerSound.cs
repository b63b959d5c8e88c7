/*
 * Plays sound effects on short-lived spawned AudioSources and fades looping music in and out.
 * OneShot clones a "SoundEmpty" template through HQ.gen, plays the clip, and starts a coroutine
 * that destroys the object when playback ends. For music, an AudioStruct holds a clip, its source
 * and two flags. Because AudioStruct is a reference type, FadeIn and FadeOut coroutines on the
 * same instance see each other's flags, and starting one makes a running instance of the other
 * stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManagerSound : MonoBehaviour
{
    void Awake ()
    {
        HQ.sound = this;
    }

    // Update is called once per frame
    void Update ()
    {
    }

    //SFX
    public void OneShot_Random(AudioClip[] clips, float volume)
    {
        OneShot_Random(clips, volume, transform);
    }

    public void OneShot_Random(AudioClip[] clips, bool keepVolumeAt1)
    {
        // Without keepVolumeAt1, one-shots play at 0.6 volume.
        OneShot_Random(clips, keepVolumeAt1 ? 1f : 0.6f, transform);
    }

    public void OneShot_Random(AudioClip[] clips, float volume, Transform parent)
    {
        // Integer Random.Range excludes its upper bound, so every index of a non-empty array can
        // be picked; clips must not be empty.
        OneShot(clips[Random.Range(0, clips.Length)], volume, parent);
    }

    public void OneShot(AudioClip clip, float volume)
    {
        OneShot(clip, volume, transform);
    }

    public void OneShot(AudioClip clip, bool keepVolumeAt1)
    {
        OneShot(clip, keepVolumeAt1 ? 1f : 0.6f, transform);
    }

    public void OneShot(AudioClip clip, float volume, Transform parent)
    {
        AudioSource audioSource = HQ.gen.GenPreCre("Misc", "SoundEmpty", parent.transform.position, parent.transform).GetComponent<AudioSource>();

        // Only a parent named exactly "Explosion" gets the larger minimum distance of 75, which
        // keeps the sound at full volume farther away.
        if (parent.name == "Explosion") { audioSource.minDistance = 75; }

        audioSource.clip = clip;
        audioSource.name = clip.name + " SFX";
        audioSource.volume = volume;
        audioSource.Play();
        // Destruction is tied to playback state rather than clip length, so a source that is
        // stopped or paused is also removed.
        StartCoroutine(DestroyOneShot(audioSource));
    }

    public IEnumerator DestroyOneShot(AudioSource source)
    {
        // Polls once per fixed update. The null checks also cover the object being destroyed
        // elsewhere, which Unity reports as null.
        while (source != null && source.isPlaying)
        {
            yield return new WaitForFixedUpdate();
        }


        if (source != null) 
        { 
            Object.Destroy(source.gameObject); 
        }
    }


    //MUSIC
    public void FadeIn(AudioStruct audioStruct, bool keepVolumeAt0, float fadeDuration)
    {
        StartCoroutine(FadeIn_Enum(audioStruct, keepVolumeAt0, fadeDuration)); 
    }

    IEnumerator FadeIn_Enum(AudioStruct audioStruct, bool keepVolumeAt0, float fadeDuration)
    {

        // A FadeIn already running on this struct makes the call a no-op; clearing isFadingOut
        // tells a running FadeOut to stop.
        if (!audioStruct.isFadingIn)
        {
            audioStruct.isFadingIn = true;
            audioStruct.isFadingOut = false;

            // Unity's == treats a destroyed source as null, so after a FadeOut with destroy, a
            // fresh looping source is created and starts playing at volume 0.
            if (audioStruct.source == null)
            {
                AudioSource newAudioSource = HQ.gen.GenPreCre("Misc", "SoundEmpty", Vector2.zero, transform).GetComponent<AudioSource>();

                newAudioSource.clip = audioStruct.clip;
                newAudioSource.volume = 0;
                newAudioSource.name = audioStruct.clip.name + " Source";

                audioStruct.source = newAudioSource;

                audioStruct.source.Play();
                audioStruct.source.loop = true;
            }

            // With keepVolumeAt0 the source is only created and left silent.
            if (!keepVolumeAt0)
            {
                // The fade starts from the current volume, so interrupting a fade-out resumes from
                // that point; for example, starting at 0.4 over 2 s, the volume rises linearly
                // toward 1.
                float currentVolume = audioStruct.source.volume;
                float timer = 0;

                while (timer < fadeDuration)
                {
                    audioStruct.source.volume = HQ.MathEasing.CalculateEase(HQ.MathEasing.types.Linear, currentVolume, 1, timer, fadeDuration);
                    yield return new WaitForEndOfFrame();

                    // Checked after each frame wait; a FadeOut started in the meantime clears the
                    // flag, which ends this loop without the final snap to 1.
                    if (!audioStruct.isFadingIn) { break; }

                    timer += Time.deltaTime;
                }

                if (audioStruct.isFadingIn)
                {
                    audioStruct.source.volume = 1; //Set the volume back to max
                }
            }


            audioStruct.isFadingIn = false;
        }

    }

    public void FadeOut(AudioStruct audioStruct, bool destroy, float fadeDuration)
    {
        StartCoroutine(FadeOut_Enum(audioStruct, destroy, fadeDuration));
    }

    IEnumerator FadeOut_Enum(AudioStruct audioStruct, bool destroy, float fadeDuration)
    {

        // Nothing happens when there is no source or a fade-out is already running.
        if (!audioStruct.isFadingOut && audioStruct.source != null)
        {
            audioStruct.isFadingIn = false;
            audioStruct.isFadingOut = true;

            float currentVolume = audioStruct.source.volume;
            float timer = 0;

            while (timer < fadeDuration)
            {
                audioStruct.source.volume = HQ.MathEasing.CalculateEase(HQ.MathEasing.types.Linear, currentVolume, 0, timer, fadeDuration);

                yield return new WaitForEndOfFrame();

                if (!audioStruct.isFadingOut) { break; }

                timer += Time.deltaTime;
            }

            // Skipped when a FadeIn has taken over, so neither the volume reset nor the destroy
            // happens.
            if (audioStruct.isFadingOut)
            {
                audioStruct.source.volume = 0; //Set the volume to zero

                if (destroy)
                {
                    Object.Destroy(audioStruct.source.gameObject);
                }
            }

            audioStruct.isFadingOut = false;
        }
    }

	public class AudioStruct
	{
		public AudioClip clip;
		public AudioSource source;
		public bool isFadingIn;
		public bool isFadingOut;

		public AudioStruct(AudioClip clip)
		{
			this.clip = clip;
			source = null;
			isFadingIn = false;
			isFadingOut = false;
		}
	}
}
