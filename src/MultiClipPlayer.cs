/*
 * Pools AudioSources on one lazily created object so clips can overlap. PlayPitched reuses the
 * first idle source or adds a new one. StopAll queues playing sources of a clip, and FixedUpdate
 * fades and stops them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiClipPlayer : MonoBehaviour
{
    private static MultiClipPlayer _ins;
    private List<AudioSource> multiSources;
    private List<AudioSource> stoppingSources;

    public static MultiClipPlayer ins
    {
        get
        {
            // Unity's null check is also true for a destroyed object, so the pool is rebuilt if it
            // was destroyed.
            if (MultiClipPlayer._ins == null)
            {
                MultiClipPlayer.Initialize();
            }
            return MultiClipPlayer._ins;
        }
    }

    public static void Initialize()
    {
        GameObject playerObject = new GameObject("[ Mx CLIP PLAYER ]");
        MultiClipPlayer._ins = playerObject.AddComponent<MultiClipPlayer>();
        MultiClipPlayer._ins.multiSources = new List<AudioSource>();
        MultiClipPlayer._ins.stoppingSources = new List<AudioSource>();
    }

    public void StopAll(AudioClip clip)
    {
        int count = this.multiSources.Count;
        int i = 0;
        while (i < count)
        {
            // The Contains check keeps a source from being queued twice.
            if (this.multiSources[i].isPlaying && this.multiSources[i].clip == clip && !this.stoppingSources.Contains(this.multiSources[i]))
            {
                this.stoppingSources.Add(this.multiSources[i]);
            }
            i++;
        }
    }

    public void PlayPitched(AudioClip clip, float pitch = 1f, float volume = 1f)
    {
        int count = this.multiSources.Count;
        int i = 0;
        // Runs one past the end. At i == count a new source is appended, so that index is valid,
        // and being idle it takes the clip.
        while (i <= count)
        {
            if (i == count)
            {
                GameObject sourceObject = new GameObject("[ CLIP SRC ]");
                sourceObject.transform.SetParent(base.transform);
                this.multiSources.Add(sourceObject.AddComponent<AudioSource>());
            }
            if (!this.multiSources[i].isPlaying)
            {
                // Pitch and volume are set on every reuse, so a faded source comes back at the
                // requested volume.
                this.multiSources[i].clip = clip;
                this.multiSources[i].pitch = pitch;
                this.multiSources[i].volume = volume;
                this.multiSources[i].Play();
                return;
            }
            i++;
        }
        Debug.LogError("Failed to play sound. Why???");
    }

    private void FixedUpdate()
    {
        int i = 0;
        while (i < this.stoppingSources.Count)
        {
            if (this.stoppingSources[i].volume > 0f)
            {
                // Fades in steps of 0.35. From volume 1 it reaches zero after three physics steps
                // and is then stopped.
                this.stoppingSources[i].volume -= 0.35f;
            }
            if (this.stoppingSources[i].volume <= 0f || !this.stoppingSources[i].isPlaying)
            {
                this.stoppingSources[i].Stop();
                // Stopped sources stay in multiSources for later reuse.
                this.stoppingSources.RemoveAt(i);
                // Steps back after RemoveAt so the element shifted into this index is not skipped.
                i--;
            }
            i++;
        }
    }
}
