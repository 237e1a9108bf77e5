// Stand-in for UnityEngine.AudioClip and AudioSource. No sound is made: a source counts as playing
// for its clip's length of game time (forever when looping), stepped by the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// length (seconds) is settable here: the host says how long a clip lasts.
    /// </summary>
    public class AudioClip : Object
    {
        private float mLength;

        public float length
        {
            get { return mLength; }
            set { mLength = value; }
        }
    }

    /// <summary>
    /// As in Unity, a disabled or inactive source does not play, and stops when it is disabled.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> sSources = new List<AudioSource>();

        private AudioClip mClip;
        private float mVolume = 1f;
        private bool mLoop;
        private bool mMute;
        [NonSerialized] private bool mPlaying;
        [NonSerialized] private float mRemaining;
        [NonSerialized] private float mOneShotRemaining;

        public AudioSource()
        {
            sSources.Add(this);
        }

        public AudioClip clip
        {
            get { return mClip; }
            set { mClip = value; }
        }

        public float volume
        {
            get { return mVolume; }
            set { mVolume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return mLoop; }
            set { mLoop = value; }
        }

        public bool mute
        {
            get { return mMute; }
            set { mMute = value; }
        }

        public bool isPlaying { get { return mPlaying || mOneShotRemaining > 0; } }

        public void Play()
        {
            if (mClip == null || mGameObject == null || !isActiveAndEnabled)
                return;
            mPlaying = true;
            mRemaining = mClip.length;
        }

        public void Stop()
        {
            mPlaying = false;
            mRemaining = 0;
            mOneShotRemaining = 0;
        }

        /// <summary>
        /// volumeScale is ignored in this stub; in Unity it scales the one-shot's loudness relative
        /// to volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || mGameObject == null || !isActiveAndEnabled)
                return;
            // Overlapping one-shots share one countdown that keeps the longest remaining length,
            // while Unity plays each one-shot as its own voice.
            mOneShotRemaining = Mathf.Max(mOneShotRemaining, clip.length);
        }

        private void Advance(float deltaTime)
        {
            if (!isActiveAndEnabled)
            {
                Stop();
                return;
            }
            if (mOneShotRemaining > 0)
                mOneShotRemaining -= deltaTime;
            if (!mPlaying)
                return;
            mRemaining -= deltaTime;
            if (mRemaining > 0)
                return;
            if (mLoop && mClip != null && mClip.length > 0)
            {
                while (mRemaining <= 0)
                    mRemaining += mClip.length;
            }
            else if (!mLoop)
            {
                mPlaying = false;
                mRemaining = 0;
            }
        }

        internal static void StepAll(float deltaTime)
        {
            sSources.RemoveAll(s => s.mDestroyed);
            foreach (AudioSource s in sSources.ToArray())
            {
                if (s.mGameObject != null && !s.mDestroyed)
                    s.Advance(deltaTime);
            }
        }

        internal static void ResetAll()
        {
            sSources.Clear();
        }
    }
}
