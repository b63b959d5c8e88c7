/*
 * Gives static access to the sound objects under one scene object. Awake and Start put the
 * instance in a static field, so the instance that ran last is used. Each call finds a child by
 * name and calls its SoundmakerScript or AudioSource. Only PlaySoundmaker and PlayAudioSource
 * check for a missing instance or child and print a message; the other calls assume both exist.
 */
using UnityEngine;
 
 
public class MotherOfSounds : MonoBehaviour {

    static MotherOfSounds mos; 
    void Awake () {
        mos = this;
    }
    void Start() {
        mos = this;
    }

    public static void SoundmakerStopAll(string name) {

        // Find also takes a slash-separated path to deeper children.
        Transform child =  mos.transform.Find(name);

        child.GetComponent<SoundmakerScript>().StopAll();
    }
    public static void SoundmakerPlayAll(string name) {

        Transform child =  mos.transform.Find(name);

        child.GetComponent<SoundmakerScript>().PlayAll();
    }

    public static void SoundmakerSilenceAll(string name) {

        Transform child =  mos.transform.Find(name);

        child.GetComponent<SoundmakerScript>().SilenceAll();
    }

    public static void SoundmakerFadeInAll(string name) {

        Transform child =  mos.transform.Find(name);

        child.GetComponent<SoundmakerScript>().FadeInAll();
    }

    public static void SoundmakerFadeOutAll(string name) {

        Transform child =  mos.transform.Find(name);

        child.GetComponent<SoundmakerScript>().FadeOutAll();
    }

    public static AudioSource SoundmakerGetAudioSource(string soundMaker, string sourceName) {

        Transform child =  mos.transform.Find(soundMaker);

        // Passes sourceName on to the soundmaker found by soundMaker.
        return child.GetComponent<SoundmakerScript>().GetAudioSource(sourceName);
    }
        

 
    public static void PlaySoundmaker(string name)
    {
        if (mos == null)
        {
            print("need an instance of Mother Of Sounds (drag it onto your folder of Audio Source objects)");
        }
        else
        {
            Transform child =  mos.transform.Find(name);

            if (child == null)
            {
                print("could not find object '"+name+"' (ensure it is inside your MotherOfSounds object)");
            }
            else
            {
                // Plays a random source chosen by the soundmaker.
                child.GetComponent<SoundmakerScript>().PlayRandom();
            }
        }
    }

    public static AudioSource GetAudioSource(string name)
    {
        Transform child = mos.transform.Find(name);
        // Reads an AudioSource placed directly on the named child, not on a soundmaker.
        return child.GetComponent<AudioSource>();
    }

    public static void PlayAudioSource(string name)
    {
        if (mos == null)
        {
            print("need an instance of Mother Of Sounds (drag it onto your folder of Audio Source objects)");
        }
        else
        {
            Transform child =  mos.transform.Find(name);

            if (child == null)
            {
                print("could not find object '"+name+"' (ensure it is inside your MotherOfSounds object)");
            }
            else
            {
                child.GetComponent<AudioSource>().Play();
            }
        }
    }
}
