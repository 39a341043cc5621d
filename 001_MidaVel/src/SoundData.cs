/*
 * One entry of SoundManager's sound effect and music lists: the name it is played by, its clip,
 * its volume and how far its pitch may vary at random around 1.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundData
{
    public string soundName;
    public AudioClip audio;
    public float volume;
    public float pitchRandomness;
}
