// Stand-in for UnityEngine.Video: VideoClip and VideoPlayer. Nothing is shown: a playing player's
// time runs with game time times playbackSpeed, stepped by the frame loop, and when it reaches the
// clip's length the player stops and raises loopPointReached.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode
    {
        AudioSource = 1,
        Direct = 2
    }

    /// <summary>
    /// length (seconds) is settable here: the host says how long a clip lasts.
    /// </summary>
    public class VideoClip : Object
    {
        private double mLength;

        public double length
        {
            get { return mLength; }
            set { mLength = value; }
        }
    }

    /// <summary>
    /// Time runs only while the player is active and enabled. A missing clip or one of length 0
    /// ends on the next step; Stop ends without raising loopPointReached.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private static readonly List<VideoPlayer> sPlayers = new List<VideoPlayer>();

        private VideoClip mClip;
        private float mPlaybackSpeed = 1f;
        private VideoAudioOutputMode mAudioOutputMode = VideoAudioOutputMode.Direct;
        private readonly Dictionary<ushort, bool> mAudioTracks = new Dictionary<ushort, bool>();
        private readonly Dictionary<ushort, AudioSource> mTargetSources = new Dictionary<ushort, AudioSource>();
        [System.NonSerialized] private bool mPlaying;
        [System.NonSerialized] private double mTime;

        public event EventHandler loopPointReached;

        public VideoPlayer()
        {
            sPlayers.Add(this);
        }

        public VideoClip clip
        {
            get { return mClip; }
            set { mClip = value; }
        }

        public float playbackSpeed
        {
            get { return mPlaybackSpeed; }
            set { mPlaybackSpeed = value; }
        }

        public VideoAudioOutputMode audioOutputMode
        {
            get { return mAudioOutputMode; }
            set { mAudioOutputMode = value; }
        }

        public bool isPlaying { get { return mPlaying; } }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
            mAudioTracks[trackIndex] = enabled;
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            mTargetSources[trackIndex] = source;
        }

        public void Play()
        {
            mPlaying = true;
        }

        public void Stop()
        {
            mPlaying = false;
            mTime = 0;
        }

        private void Advance(float deltaTime)
        {
            if (!mPlaying || !isActiveAndEnabled)
                return;
            if (mClip != null && mClip.length > 0)
            {
                mTime += deltaTime * mPlaybackSpeed;
                if (mTime + 1e-6 < mClip.length)
                    return;
            }
            Stop();
            EventHandler handlers = loopPointReached;
            if (handlers == null)
                return;
            try
            {
                handlers(this);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void StepAll(float deltaTime)
        {
            sPlayers.RemoveAll(p => p.mDestroyed);
            foreach (VideoPlayer p in sPlayers.ToArray())
            {
                if (p.mGameObject != null && !p.mDestroyed)
                    p.Advance(deltaTime);
            }
        }

        internal static void ResetAll()
        {
            sPlayers.Clear();
        }
    }
}
