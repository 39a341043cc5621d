// Stand-in for UnityEngine.AudioSource: no sound; keeps play state by the clock and records each clip played.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        // Names of the clips played, in order (Play and PlayOneShot), for the host and tests.
        public static readonly List<string> Played = new List<string>();

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;   // state only: nothing starts by itself

        float m_StartedAt = -1f;   // clock at the playback's time 0; -1 when stopped
        float m_PausedAt = -1f;    // playback time when paused

        static float Now => Time.realtimeSinceStartup;
        float Speed => Mathf.Abs(pitch) > 0.0001f ? Mathf.Abs(pitch) : 0.0001f;
        float Length => clip != null ? clip.length : 0f;

        // Playing until the clip's length has passed (at the pitch's speed), or for ever when looping.
        public bool isPlaying
        {
            get
            {
                if (m_StartedAt < 0f || m_PausedAt >= 0f || clip == null) return false;
                return loop || (Now - m_StartedAt) * Speed < Length;
            }
        }

        public float time
        {
            get
            {
                if (m_StartedAt < 0f || clip == null) return 0f;
                float t = m_PausedAt >= 0f ? m_PausedAt : (Now - m_StartedAt) * Speed;
                return loop && Length > 0f ? t % Length : Mathf.Min(t, Length);
            }
            set { if (m_StartedAt >= 0f) { if (m_PausedAt >= 0f) m_PausedAt = value; else m_StartedAt = Now - value / Speed; } }
        }

        public void Play()
        {
            if (clip == null) return;
            m_StartedAt = Now;
            m_PausedAt = -1f;
            Played.Add(clip.name);
        }

        public void PlayOneShot(AudioClip shot) => PlayOneShot(shot, 1f);
        public void PlayOneShot(AudioClip shot, float volumeScale) { if (shot != null) Played.Add(shot.name); }

        public void Stop() { m_StartedAt = -1f; m_PausedAt = -1f; }
        public void Pause() { if (isPlaying) m_PausedAt = (Now - m_StartedAt) * Speed; }
        public void UnPause() { if (m_StartedAt >= 0f && m_PausedAt >= 0f) { m_StartedAt = Now - m_PausedAt / Speed; m_PausedAt = -1f; } }
    }
}
