/*
 * Creates poolSize AudioSources on its object and hands out the first one not playing, adding one
 * more when all are busy. Paused sources move to a separate list so they are not handed out while
 * paused, because they report not playing. Unpausing or stopping returns them to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundPool : MonoBehaviour {

    [SerializeField] int poolSize = 20;
    private List<AudioSource> audioSources = new List<AudioSource>();
    private List<AudioSource> mutedSources = new List<AudioSource>();

    void Awake()
    {
        for (int i = 0; i < poolSize; i++)
        {
            audioSources.Add(this.gameObject.AddComponent<AudioSource>());
        }
    }

    public AudioSource GetAudioSource()
    {
        foreach (AudioSource s in audioSources)
        {
            // Skips destroyed components.
            if (!s) continue;

            if (!s.isPlaying)
            {
                return s;
            }
        }

        Debug.LogWarning(audioSources.Count + " audio sources isn't enough, adding another!");
        this.audioSources.Add(this.gameObject.AddComponent<AudioSource>());
        return this.audioSources[this.audioSources.Count - 1];
    }

    public void PauseAudio(AudioSource source)
    {
        this.audioSources.Remove(source);
        source.Pause();
        this.mutedSources.Add(source);
    }

    public void UnPauseAudio(AudioSource source)
    {
        this.mutedSources.Remove(source);
        source.UnPause();
        this.audioSources.Add(source);
    }

    public void StopAudio(AudioSource source)
    {
        if (this.mutedSources.Remove(source))
            this.audioSources.Add(source);
        source.Stop();
    }
}
