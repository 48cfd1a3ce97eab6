/*
 * Plays named clips from a list through one AudioSource, which it adds to its own object in Awake.
 * It exposes itself through the static instance, which each new SoundManager's Awake overwrites.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [System.Serializable]
    public class Sound
    {
        public string name;
        public AudioClip clip;
    }

    public static SoundManager instance;

    public List<Sound> sounds = new List<Sound>();

    AudioSource audioSource;

    void Awake()
    {
        instance = this;
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    // A one-shot sound plays over whatever plays; otherwise it takes the source's place.
    public void PlaySound(string soundName, bool oneShot)
    {
        AudioClip clip = sounds.Find(sound => sound.name == soundName).clip;
        if (oneShot)
        {
            audioSource.PlayOneShot(clip);
        }
        else
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
    }
}
