/*
 * A scene-persistent singleton plays named sound effects and looping music from two inspector
 * lists, using AudioSources borrowed from a SoundPool on the same object. Music that is playing is
 * tracked by name in playingMusic, and pause, unpause, fade and stop all work through that map.
 * Three flags gate output: soundMuted blocks new effects, while musicMuted and allMuted keep music
 * paused. They are set from player data, toggle notifications and SetMute. Button, UI-action and
 * popup open or close notifications each trigger a named effect.
 */
using System.Collections.Generic;
using UnityEngine;
using MidaVel.Plugin.Backend;
using PVBackendLogic;

public class SoundManager : MonoBehaviour
{
    public List<SoundData> soundEffectList;
    public List<SoundData> musicList;

    public static SoundManager Instance { get; private set; }
    public AnimationCurve DefaultFadeCurve;

    [SerializeField] private SoundPool soundPool;

    /// <summary>
    /// Keyed by soundName. Entries are added in Play for music and removed by a stop or by a fade
    /// to zero. Dictionary.Add throws on a duplicate key, so PlayMusic checks for the name first
    /// and fades the existing source instead.
    /// </summary>
    private Dictionary<string, AudioSource> playingMusic = new Dictionary<string, AudioSource>();

    private bool soundMuted;
    private bool musicMuted;
    private bool allMuted;   

    /// <summary>
    /// The first instance becomes Instance, and any later one destroys its own object. soundPool is
    /// always replaced by the SoundPool on this object.
    /// </summary>
    void Awake()
    {
        soundPool = GetComponent<SoundPool>();

        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this.gameObject);
        }

        DontDestroyOnLoad(this.gameObject);
    }

    void Start ()
    {

    }

    /// <summary>
    /// Subscriptions follow enable and disable, so a disabled manager reacts to none of them; "Play
    /// Button Sound" and "Execute UI Action" both play ButtonClick.
    /// </summary>
    void OnEnable()
    {
        Notifications.Instance.Register("ToggleMusic", ToggleMusic);
        Notifications.Instance.Register("ToggleSound", ToggleSound);

        Notifications.Instance.Register("Play Button Sound", OnUIActionExecuted);
        Notifications.Instance.Register("Opening Popup", OpeningPopup);
        Notifications.Instance.Register("Closing Popup", ClosingPopup);

        Notifications.Instance.Register("Execute UI Action", OnUIActionExecuted);

        Notifications.Instance.Register("PlayerDataUpdated", PlayerUpdated);
    }

    void OnDisable()
    {
        Notifications.Instance.Unregister("ToggleMusic", ToggleMusic);
        Notifications.Instance.Unregister("ToggleSound", ToggleSound);
        Notifications.Instance.Unregister("Play Button Sound", OnUIActionExecuted);
        Notifications.Instance.Unregister("Opening Popup", OpeningPopup);
        Notifications.Instance.Unregister("Closing Popup", ClosingPopup);

        Notifications.Instance.Unregister("Execute UI Action", OnUIActionExecuted);

        Notifications.Instance.Unregister("PlayerDataUpdated", PlayerUpdated);
    }

    /// <summary>
    /// Only updates the flags; music already playing is not paused or resumed here, but the next
    /// music Play applies them.
    /// </summary>
    void PlayerUpdated(object payload)
    {
        if ( payload is Player )
        {
            Player player = payload as Player;
            musicMuted = !player.music;
            soundMuted = !player.sound;
        }
    }

    void OnUIActionExecuted(object payload)
    {
        PlaySound("ButtonClick");
    }

    void ToggleSound(object payload)
    {
        // The payload is the new on state as a bool, and muted is its inverse; only effects
        // started afterwards are affected.
        soundMuted = !((bool)payload);
        Notifications.Instance.DispatchGameEvent(
            new ToggleSoundEvent() { isOn = (bool)payload }
        );
    }
    void ToggleMusic(object payload)
    {
        musicMuted = !((bool)payload);
        if(musicMuted)
            PauseMusic();
        else
            UnPauseMusic();

        // Stats sync
        Notifications.Instance.DispatchGameEvent(
            new ToggleMusicEvent() { isOn = (bool)payload }
        );
    }

    void OpeningPopup(object payload)
    {
        PlaySound("PopupIn");
    }

    void ClosingPopup(object payload)
    {
        PlaySound("PopupOut");
    }

    /// <summary>
    /// Unmuting resumes music only while musicMuted is false; otherwise the music stays paused
    /// until it is toggled back on.
    /// </summary>
    public void SetMute(bool value)
    {
        allMuted = value;
        if (value)
            PauseMusic();
        else if (!musicMuted)
            UnPauseMusic();
    }

    /* PlaySound variants */
    public void PlaySound(string sound, float? pitch = null)
    {
        SoundData data = GetSound(sound);
        if (data == null)
        {
            Debug.LogError("Could not play sound " + sound + ", as the identifier couldn't be found in any sound data!");
            return;
        }

        if (!data.audio)
        {
            Debug.LogWarning("There is no audio clip defined for the sound " + sound);
            return;
        }

        PlaySound(data, data.volume, pitch);
    }

    public void PlaySound(string sound, float volume, float? pitch = null)
    {
        SoundData data = GetSound(sound);
        if (data == null)
        {
            Debug.LogError("Could not play sound " + sound + ", as the identifier couldn't be found in any sound data!");
            return;
        }

        PlaySound(data, volume, pitch);
    }

    /// <summary>
    /// A null pitch is randomised around 1: pitchRandomness 0.1 gives a pitch between 0.9 and 1.1.
    /// </summary>
    public void PlaySound(SoundData data, float volume, float? pitch)
    {
        if (pitch.HasValue)
            Play(soundPool.GetAudioSource(), data, volume, pitch.Value, false);
        else
            Play(soundPool.GetAudioSource(), data, volume, Random.Range(1 - data.pitchRandomness, 1 + data.pitchRandomness), false);
    }

    public void PlayRandomSound(string[] sounds, float? volume = null, float? pitch = null)
    {
        // Random.Range(int, int) excludes its upper bound, so the index runs from 0 to Length-1;
        // an empty array gives index 0 and the access throws.
        string randomSound = sounds[Random.Range(0, sounds.Length)];
        if (volume != null) PlaySound(randomSound, volume.Value, pitch);
        else PlaySound(randomSound, pitch);
    }

    public void PlayMusic(string music)
    {
        SoundData data = GetMusic(music);
        if (data == null)
        {
            Debug.LogError("Could not play music " + music + ", as the identifier couldn't be found in any sound data!");
            return;
        }

        PlayMusic(data, data.volume, Random.Range(1 - data.pitchRandomness, 1 + data.pitchRandomness));
    }

    public void PlayMusic(string music, float volume)
    {
        SoundData data = GetMusic(music);
        if (data == null)
        {
            Debug.LogError("Could not play music " + music + ", as the identifier couldn't be found in any sound data!");
            return;
        }

        PlayMusic(data, volume, Random.Range(1 - data.pitchRandomness, 1 + data.pitchRandomness));
    }

    public void PlayMusic(string music, float volume, float pitch)
    {
        SoundData data = GetMusic(music);
        if (data == null)
        {
            Debug.LogError("Could not play music " + music + ", as the identifier couldn't be found in any sound data!");
            return;
        }

        PlayMusic(data, volume, pitch);
    }

    /// <summary>
    /// An already-playing track is not restarted; its source fades to the new volume over one
    /// second and the pitch is ignored.
    /// </summary>
    public void PlayMusic(SoundData data, float volume, float pitch)
    {
        bool fade = false;
        if(playingMusic.ContainsKey(data.soundName))
        {
            fade = true;
            Debug.LogWarning("Music " + data.soundName + " is already playing!");
        }

        if (fade)
            StartCoroutine(Fade(playingMusic[data.soundName], data.soundName, volume, 1));
        else
            Play(soundPool.GetAudioSource(), data, volume, pitch, true);
    }

    /// <summary>
    /// Does nothing while music or everything is muted. fadeTo is clamped, so 1.5 becomes 1. A
    /// track that is not playing starts at volume 0 and fades up; the second ContainsKey check
    /// covers an unknown name that PlayMusic refused to start.
    /// </summary>
    public void FadeMusic(string music, float fadeTo, float fadeDuration)
    {
        if (musicMuted || allMuted) return;

        fadeTo = Mathf.Clamp01(fadeTo);

        if (!playingMusic.ContainsKey(music))
        {
            if (fadeTo != 0)
            {
                PlayMusic(music, 0);
                if (playingMusic.ContainsKey(music))
                    StartCoroutine(Fade(playingMusic[music], music, fadeTo, fadeDuration));
            }
            else
            {
                Debug.LogWarning("Couldn't fade music " + music + " to zero, as it currently isn't playing!");
            }

            return;
        }

        StartCoroutine(Fade(playingMusic[music], music, fadeTo, fadeDuration));
    }

    /// <summary>
    /// Pausing goes through the pool so that a paused source, which no longer reports isPlaying, is
    /// not handed out again for a new sound.
    /// </summary>
    public void PauseMusic()
    {
        foreach (KeyValuePair<string, AudioSource> pair in playingMusic)
        {
            soundPool.PauseAudio(pair.Value);
        }
    }

    public void UnPauseMusic()
    {
        foreach (KeyValuePair<string, AudioSource> pair in playingMusic)
        {
            soundPool.UnPauseAudio(pair.Value);
        }
    }

    public void StopMusic(float fadeDuration = 0)
    {
        // Keys are copied first because removing entries while enumerating the dictionary would
        // throw; on the fade path each Fade removes its own entry when it reaches zero.
        List<string> sourcesToDestroy = new List<string>();
        foreach (string key in playingMusic.Keys)
        {
            sourcesToDestroy.Add(key);
        }

        if (fadeDuration == 0)
        {
            foreach (string key in sourcesToDestroy)
            {
                soundPool.StopAudio(playingMusic[key]);
                playingMusic.Remove(key);
            }
        }
        else
        {
            foreach (string key in sourcesToDestroy)
            {
                StartCoroutine(Fade(playingMusic[key], key, 0, fadeDuration));
            }
        }
    }

    public void StopMusic(string music, float fadeDuration = 0)
    {
        if (playingMusic.ContainsKey(music))
        {
            if (fadeDuration == 0)
            {
                soundPool.StopAudio(playingMusic[music]);
                playingMusic.Remove(music);
            }
            else
            {
                StartCoroutine(Fade(playingMusic[music], music, 0, fadeDuration));
            }
        }
    }

    private SoundData GetSound(string name)
    {
        // Linear search; when names repeat, the first entry wins.
        for (int i = 0; i < soundEffectList.Count; i++)
        {
            if (soundEffectList[i].soundName == name) return soundEffectList[i];
        }

        return null;
    }

    private SoundData GetMusic(string name)
    {
        for (int i = 0; i < musicList.Count; i++)
        {
            if (musicList[i].soundName == name) return musicList[i];
        }

        return null;
    }

    private void Play(AudioSource source, SoundData data, bool isMusic)
    {
        Play(source, data, data.volume, Random.Range(1 - data.pitchRandomness, 1 + data.pitchRandomness), isMusic);
    }

    private void Play(AudioSource source, SoundData data, float pitch)
    {
        Play(source, data, data.volume, pitch, false);
    }

    private void Play(AudioSource source, SoundData data, float volume, float pitch)
    {
        Play(source, data, volume, pitch, false);
    }

    private void Play(AudioSource source, SoundData data, float volume, float pitch, bool isMusic)
    {
        // Effects are dropped only by soundMuted; allMuted does not stop them.
        if (soundMuted && !isMusic) return;

        // Music is registered before playback and, when muted, paused straight away, so it is
        // still tracked and resumes on unmute.
        if (isMusic)
            playingMusic.Add(data.soundName, source);

        source.loop = isMusic;
        source.volume = volume;
        source.pitch = pitch;
        source.clip = data.audio;
        source.Play();

        if(isMusic)
        {
            if(musicMuted || allMuted)
                PauseMusic();
        }
    }

    private System.Collections.IEnumerator Fade(AudioSource source, string name, float fadeTo, float duration)
    {
        float startVolume = source.volume;
        // Progress t grows by deltaTime/duration per frame and passes through DefaultFadeCurve; a
        // 2-second fade at 60 fps takes about 120 frames.
        for (float t = 0; t < 1; t += Time.deltaTime / duration)
        {
            float scaledTime = DefaultFadeCurve.Evaluate(t);
            source.volume = Mathf.Lerp(startVolume, fadeTo, scaledTime);
            yield return null;
        }

        // Ends on the exact target, since the loop can stop short of it; reaching zero stops the
        // source and drops it from playingMusic.
        source.volume = fadeTo;
        if (fadeTo == 0)
        {
            soundPool.StopAudio(source);
            playingMusic.Remove(name);
        }
    }
}
