using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Video;
using ToolBox;

namespace MysteryMatch
{
	// object able to start/stop any video clip on its own
	public class VideoClipLauncher
	{
		/// <summary>
		/// Plays clips from a name queue on one VideoPlayer, routing audio to the given
		/// AudioSource.
		/// </summary>
		public delegate void OnPlayerEndHandler();
		
		protected VideoPlayer mVideoPlayer;
		protected VideoClip[] mClips;
		public OnPlayerEndHandler OnPlayerEnd;
		protected AudioSource mAudioSource;

		protected Queue<string> mVideoClipsQueue = new Queue<string>();  // string = clip name

		// video playback speed
		protected float mPlaybackSpeed = 1.0f;


		/////// INTERFACE ///////


		public VideoClipLauncher(float playbackSpeed, VideoPlayer videoPlayer, VideoClip[] clips, AudioSource audioSource)
		{
			mVideoPlayer = videoPlayer;
			mClips = clips;
			mAudioSource = audioSource;
			mPlaybackSpeed = playbackSpeed;

			// Subscribed once per instance, so every clip end reaches EndReached.
			mVideoPlayer.loopPointReached += EndReached;
		}

		// video clip queue
		public void AddClipToQueue(string clipName)
		{
			mVideoClipsQueue.Enqueue(clipName);
		}

		// participate in video clips validation
		public bool IsQueueEmpty { get { return (mVideoClipsQueue.Count < 1); } }

		public void PlayClipsFromQueue()
		{
			if (mVideoClipsQueue.Count < 1)
				return;

			// Plays one clip per call; the caller continues the queue from OnPlayerEnd.
			string videoClipName = mVideoClipsQueue.Dequeue();
			int videoClipIndex = -1;

			VideoClip clip = GetClipByName(videoClipName, out videoClipIndex);
			// A name not in the clips array ends at once and still fires OnPlayerEnd, so a queue
			// driven by that event keeps going.
			if (clip != null)
				PlayVideo(clip);
			else
				EndReached(null);  // call F for finish cur. video clip playback (e.g. one missed in clips array)
		}


		// returns video clip & [out] - index in array
		protected VideoClip GetClipByName(string clipName, out int index)
		{
			index = -1;

			for (int i=0; i < mClips.Length; i++)
			{
				// The first clip with a matching name wins.
				if (mClips[i].name == clipName)
				{
					index = i;
					return mClips[i];
				}
			}


			return null;
		}


		// video clip queue ***
		protected void PlayVideo(VideoClip clip)
		{
			// no music during video playback ***
			AudioManager.Instance().SetMusicTrack(MusicTrack.UNDEFINED);
			
			mVideoPlayer.clip = clip;
			mVideoPlayer.enabled = true;
			mVideoPlayer.playbackSpeed = mPlaybackSpeed;
			
			// Audio track 0 is sent to mAudioSource rather than played directly.
			mVideoPlayer.EnableAudioTrack(0, true);
			mVideoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
			mVideoPlayer.SetTargetAudioSource(0, mAudioSource);
			
			mVideoPlayer.Play();
		}



		/////// INTERNALS ///////
		// EVENT
		protected void EndReached(VideoPlayer vp)
		{
			// The player is disabled at each end, whether natural, skipped or missing.
			mVideoPlayer.enabled = false;
			
			if (OnPlayerEnd != null)
				OnPlayerEnd();
		}

		// INTERFACE
		public void OnSkipClick()
		{
			// A skip goes through the same end path as a natural finish, which may start the next
			// clip, so the skipped clip's name is read first.
			string skippedClipName = mVideoPlayer.clip.name;
			mVideoPlayer.Stop();
			EndReached(mVideoPlayer);

			if(MysteryAnalytics.Instance != null)
				MysteryAnalytics.Instance.DTDSkipClipEvent(skippedClipName);
		}

	}
}

namespace ToolBox
{
	/// <summary>
	/// Logs clip lengths of the first child Animator and accumulates play time.
	/// </summary>
	public class AnimatorTimerTest : MonoBehaviour 
	{
		protected Animator mAnimator;
		protected float mAnimationTotalTime;

		// ===========================================================
		// 	<<MonoBehaviour>> INTERNALS .
		// ===========================================================
		private void Start()
		{
			mAnimator = GetComponentInChildren<Animator>();
			if (mAnimator != null)
			{
				TraceAnimationLength(mAnimator);
				mAnimationTotalTime = 0.0f;
			}
		}


		private void Update()
		{
			if (mAnimator != null)
			{
				AnimatorStateInfo stateInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
				// Time accumulates only while normalizedTime is within [0, 1], the first pass of
				// the state.
				if (stateInfo.normalizedTime >= 0.0 && stateInfo.normalizedTime <= 1.0) 
				{
					mAnimationTotalTime += Time.deltaTime;
					print("STATE: " + stateInfo.length + " - " + stateInfo.speed + " - " + stateInfo.speedMultiplier
						+ " - " + stateInfo.normalizedTime  + " -- " + mAnimationTotalTime);
				}
			}
		}







		// ===========================================================
		// 	INTERNALS .
		// ===========================================================
		protected void TraceAnimationLength(Animator anim)
		{
			float animTotalLength = 0.0f;

			RuntimeAnimatorController cont = anim.runtimeAnimatorController;

			// Sums every clip in the controller, including clips that may never play in sequence.
			for (int i=0; i < cont.animationClips.Length; i++)
			{
				animTotalLength += cont.animationClips[i].length;
				Debug.Log("Animation " + cont.animationClips[i].name + " -- " + cont.animationClips[i].length + " -- " + cont.animationClips[i].apparentSpeed);
			}

			Debug.Log("TOTAL animations length = " + animTotalLength);
		}









	}
}
