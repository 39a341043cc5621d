// Stand-in for UnityEngine.Video.VideoPlayer: a clip plays for its length, a URL for 3 s; events come on later frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public const float UrlLength = 3f;
        static readonly List<VideoPlayer> s_Busy = new List<VideoPlayer>();

        public VideoSource source = VideoSource.VideoClip;
        public VideoClip clip;
        public string url;
        public bool isLooping;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        readonly Dictionary<ushort, bool> m_AudioTracks = new Dictionary<ushort, bool>();
        readonly Dictionary<ushort, AudioSource> m_AudioTargets = new Dictionary<ushort, AudioSource>();
        enum State { Idle, Preparing, Prepared, Playing, Paused }
        State m_State;
        bool m_PlayWhenPrepared;
        bool m_StartPending;
        double m_Time;
        float m_LastClock;
        RenderTexture m_Texture;

        public bool isPrepared => m_State == State.Prepared || m_State == State.Playing || m_State == State.Paused;
        public bool isPlaying => m_State == State.Playing || m_State == State.Preparing && m_PlayWhenPrepared;
        /// <summary>
        /// A URL source always reports 30 frames per second here, while Unity reads the rate from
        /// the media.
        /// </summary>
        public float frameRate => source == VideoSource.VideoClip && clip != null ? (float)clip.frameRate : 30f;
        public double length => source == VideoSource.VideoClip ? (clip != null ? clip.length : 0) : UrlLength;
        public ulong frameCount => (ulong)System.Math.Round(length * frameRate);
        public long frame => isPrepared ? (long)(m_Time * frameRate) : -1;
        public double time => m_Time;
        public Texture texture => isPrepared ? m_Texture : null;

        /// <summary>
        /// Both tables are only stored and never read, so no audio plays. Unity routes each enabled
        /// track to its output.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) => m_AudioTracks[trackIndex] = enabled;
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) => m_AudioTargets[trackIndex] = source;

        public void Prepare()
        {
            if (m_State != State.Idle) return;
            m_State = State.Preparing;
            Busy(true);
        }

        public void Play()
        {
            if (m_State == State.Playing) return;
            if (m_State == State.Idle || m_State == State.Preparing) { m_PlayWhenPrepared = true; Prepare(); return; }
            StartPlaying();
        }

        public void Pause()
        {
            if (m_State == State.Playing) m_State = State.Paused;
            else if (m_State == State.Idle || m_State == State.Preparing) { Prepare(); m_PlayWhenPrepared = false; }
        }

        public void Stop()
        {
            m_State = State.Idle;
            m_PlayWhenPrepared = false;
            m_StartPending = false;
            m_Time = 0;
            m_Texture = null;
            Busy(false);
        }

        void StartPlaying()
        {
            m_State = State.Playing;
            m_LastClock = Time.realtimeSinceStartup;
            m_StartPending = true;
            Busy(true);
        }

        void Busy(bool on)
        {
            if (on) { if (!s_Busy.Contains(this)) s_Busy.Add(this); }
            else s_Busy.Remove(this);
        }

        // One frame of every preparing or playing player; called by the engine at the start of each frame.
        internal static void TickAll()
        {
            foreach (var p in s_Busy.ToArray())
                if (p != null && p.isActiveAndEnabled) p.Tick();
                else if (p == null) s_Busy.Remove(p);
        }

        internal static void ResetAll() => s_Busy.Clear();

        void Tick()
        {
            if (m_State == State.Preparing)
            {
                string problem = source == VideoSource.VideoClip ? (clip == null ? "No video clip set" : null)
                                                                 : (string.IsNullOrEmpty(url) ? "No URL set" : null);
                if (problem != null) { Stop(); errorReceived?.Invoke(this, problem); return; }
                // A URL source gets a fixed 1080 by 1920 texture and nothing is fetched. Unity
                // loads the media and sizes the texture from it.
                var size = source == VideoSource.VideoClip ? new Vector2Int((int)clip.width, (int)clip.height) : new Vector2Int(1080, 1920);
                m_Texture = new RenderTexture(size.x, size.y, 0) { name = source == VideoSource.VideoClip ? clip.name : url };
                m_State = State.Prepared;
                if (!m_PlayWhenPrepared) Busy(false);
                prepareCompleted?.Invoke(this);
                if (m_PlayWhenPrepared && m_State == State.Prepared) { m_PlayWhenPrepared = false; StartPlaying(); }
                return;
            }
            if (m_State != State.Playing) return;
            if (m_StartPending) { m_StartPending = false; m_LastClock = Time.realtimeSinceStartup; started?.Invoke(this); if (m_State != State.Playing) return; }
            float now = Time.realtimeSinceStartup;
            m_Time += now - m_LastClock;
            m_LastClock = now;
            if (m_Time < length) return;
            if (isLooping) { m_Time = 0; loopPointReached?.Invoke(this); return; }
            m_Time = length;
            m_State = State.Prepared;
            Busy(false);
            loopPointReached?.Invoke(this);
        }
    }
}
