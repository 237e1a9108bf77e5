/*
 * Plays game audio through three AudioSources it adds to itself in Awake: looping music, one-shot
 * effects and a looping walking sound, plus VideoClipSource when none is assigned. Clips are read
 * on every call from ResourceManager.Instance's holder, so with no manager or holder every call
 * quietly does nothing. Effects are found by index; music and walking are found by Description.
 * Turning music or effects off mutes the running loops rather than stopping them, so switching
 * them back on makes a loop audible again. Disabled effects are simply not started.
 */
using GameStaticData;
using UnityEngine;
using Utils;

namespace MysteryMatch
{
    /// <summary>
    /// Plays the clips of ResourceHolder.AudioClips: the effect of a SfxClipType is the clip at its
    /// index; music tracks and the walking loop are the clips whose Description is the track name or
    /// WALKING_LOOP. The mixer states switch effects and music on or off.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public const string WALKING_LOOP = "WALKING_LOOP";

        /// <summary>
        /// Music plays at the clip's Volume times this value, so a clip at volume 1 plays at 0.5.
        /// </summary>
        public float MUSIC_MAX_VOLUME = 0.5f;
        public AudioSource VideoClipSource;

        protected static AudioManager mInstance = null;

        protected AudioSource mMusicSource;
        protected AudioSource mSfxSource;
        protected AudioSource mWalkingSource;
        protected MusicTrack mCurTrack = MusicTrack.UNDEFINED;
        protected bool mSfxEnabled = true;
        protected bool mMusicEnabled = true;

        /// <summary>
        /// The scene's manager; one is made when the scene has none.
        /// </summary>
        public static AudioManager Instance()
        {
            if (mInstance == null)
            {
                // AddComponent runs Awake at once, which stores the new component in mInstance, so
                // the return below is not null.
                new GameObject("AudioManager").AddComponent<AudioManager>();
            }
            return mInstance;
        }

        public bool SfxEnabled { get { return mSfxEnabled; } }

        public bool MusicEnabled { get { return mMusicEnabled; } }

        public MusicTrack CurrentTrack { get { return mCurTrack; } }

        private void Awake()
        {
            // A later manager leaves the stored instance alone but still adds its own sources.
            if (mInstance == null)
            {
                mInstance = this;
            }

            mMusicSource = gameObject.AddComponent<AudioSource>();
            mMusicSource.loop = true;
            mSfxSource = gameObject.AddComponent<AudioSource>();
            mWalkingSource = gameObject.AddComponent<AudioSource>();
            mWalkingSource.loop = true;
            if (VideoClipSource == null)
            {
                VideoClipSource = gameObject.AddComponent<AudioSource>();
            }
        }

        public void SetMusicTrack(MusicTrack track)
        {
            // The track is recorded and the old one stopped even when no clip matches. An unknown
            // track therefore leaves silence while CurrentTrack still reports it.
            mCurTrack = track;
            mMusicSource.Stop();

            MysteryAudioClip clip = FindClip(track.ToString());
            if (track == MusicTrack.UNDEFINED || clip == null)
            {
                return;
            }

            mMusicSource.clip = clip.ClipFile;
            mMusicSource.volume = clip.Volume * MUSIC_MAX_VOLUME;
            // The music starts muted when music is off, so SetMusicMixerState(true) makes it
            // audible later without a restart.
            mMusicSource.mute = !mMusicEnabled;
            mMusicSource.Play();
        }

        public void PlaySoundOnce(SfxClipType sfx)
        {
            if (!mSfxEnabled)
            {
                return;
            }

            MysteryAudioClip[] clips = AudioClips;
            int index = (int)sfx;
            // A missing holder, an index past the end or an empty slot plays nothing.
            if (clips == null || index >= clips.Length || clips[index] == null)
            {
                return;
            }

            mSfxSource.PlayOneShot(clips[index].ClipFile, clips[index].Volume);
        }

        public void SetSFXMixerState(bool on)
        {
            mSfxEnabled = on;
            // Also mutes the walking loop. Effects already playing on mSfxSource are left as they
            // are.
            mWalkingSource.mute = !on;
        }

        public void SetMusicMixerState(bool on)
        {
            mMusicEnabled = on;
            mMusicSource.mute = !on;
        }

        /// <summary>
        /// Starts or stops the looping walking sound.
        /// </summary>
        public bool WalkingEnabled
        {
            // A muted loop still counts as playing.
            get { return mWalkingSource.isPlaying; }
            set
            {
                MysteryAudioClip clip = FindClip(WALKING_LOOP);
                if (!value || clip == null)
                {
                    mWalkingSource.Stop();
                    return;
                }
                // Setting true again while the loop plays leaves it running instead of restarting
                // it.
                if (mWalkingSource.isPlaying)
                {
                    return;
                }
                mWalkingSource.clip = clip.ClipFile;
                mWalkingSource.volume = clip.Volume;
                mWalkingSource.mute = !mSfxEnabled;
                mWalkingSource.Play();
            }
        }

        protected MysteryAudioClip[] AudioClips
        {
            get
            {
                ResourceManager resources = ResourceManager.Instance;
                if (resources == null || resources.ResourceHolder == null)
                {
                    return null;
                }
                return resources.ResourceHolder.AudioClips;
            }
        }

        protected MysteryAudioClip FindClip(string description)
        {
            MysteryAudioClip[] clips = AudioClips;
            if (clips == null)
            {
                return null;
            }
            foreach (MysteryAudioClip clip in clips)
            {
                // The first clip whose Description matches wins.
                if (clip != null && clip.Description == description)
                {
                    return clip;
                }
            }
            return null;
        }
    }
}
