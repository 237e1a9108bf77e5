// Stand-in for UnityEngine's Animator, RuntimeAnimatorController, AnimationClip,
// AnimatorStateInfo, AnimationCurve and Keyframe. Nothing is animated: an animator keeps its
// parameters and a current state that a trigger enters; the state's time runs with game time
// times the animator's speed, stepped by the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// length and apparentSpeed are settable here: the host describes the clip.
    /// </summary>
    public class AnimationClip : Object
    {
        private float mLength;
        private float mApparentSpeed;

        public float length
        {
            get { return mLength; }
            set { mLength = value; }
        }

        public float apparentSpeed
        {
            get { return mApparentSpeed; }
            set { mApparentSpeed = value; }
        }
    }

    /// <summary>
    /// Stands in for an animator controller asset: its clips, which state each trigger enters
    /// (AddTransition; a trigger with no transition enters the state named as the trigger) and the
    /// state an animator starts in (DefaultState; when unset, the first clip's name).
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] mClips = new AnimationClip[0];
        private readonly Dictionary<string, string> mTransitions = new Dictionary<string, string>();
        private string mDefaultState;

        public RuntimeAnimatorController()
        {
        }

        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            mClips = clips ?? new AnimationClip[0];
        }

        public AnimationClip[] animationClips { get { return mClips; } }

        public string DefaultState
        {
            get
            {
                if (mDefaultState != null)
                    return mDefaultState;
                return mClips.Length > 0 && mClips[0] != null ? mClips[0].name : string.Empty;
            }
            set { mDefaultState = value; }
        }

        /// <summary>
        /// Setting the trigger enters the named state.
        /// </summary>
        public void AddTransition(string trigger, string stateName)
        {
            mTransitions[trigger] = stateName;
        }

        internal string StateForTrigger(string trigger)
        {
            string state;
            return mTransitions.TryGetValue(trigger, out state) ? state : trigger;
        }

        // The length of the clip named as the state, or 1 when there is none.
        internal float StateLength(string stateName)
        {
            foreach (AnimationClip clip in mClips)
            {
                if (clip != null && clip.name == stateName)
                    return clip.length;
            }
            return 1f;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string mName;
        private readonly float mLength;
        private readonly float mNormalizedTime;
        private readonly float mSpeed;

        internal AnimatorStateInfo(string name, float length, float normalizedTime, float speed)
        {
            mName = name;
            mLength = length;
            mNormalizedTime = normalizedTime;
            mSpeed = speed;
        }

        /// <summary>
        /// The state's name, or its path under the base layer ("Base Layer.Idle").
        /// </summary>
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(mName) || name == null)
                return false;
            return name == mName || name == "Base Layer." + mName;
        }

        public float length { get { return mLength; } }
        public float normalizedTime { get { return mNormalizedTime; } }
        public float speed { get { return mSpeed; } }
        public float speedMultiplier { get { return mSpeed; } }
    }

    /// <summary>
    /// Triggers wait until the animator is next stepped, which enters the state of the last one
    /// and consumes them all. As in Unity, parameters can only be set while the animator is active,
    /// enabled and has a controller, and disabling it or changing its controller goes back to the
    /// default state with cleared parameters.
    /// </summary>
    public class Animator : Behaviour
    {
        private static readonly List<Animator> sAnimators = new List<Animator>();

        private RuntimeAnimatorController mController;
        private float mSpeed = 1f;
        [NonSerialized] private readonly List<string> mTriggers = new List<string>();
        [NonSerialized] private readonly Dictionary<string, bool> mBools = new Dictionary<string, bool>();
        [NonSerialized] private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
        [NonSerialized] private string mStateName;
        [NonSerialized] private float mStateTime;

        public Animator()
        {
            sAnimators.Add(this);
        }

        public float speed
        {
            get { return mSpeed; }
            set { mSpeed = value; }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return mController; }
            set
            {
                if ((object)mController == (object)value)
                    return;
                mController = value;
                Rebind();
            }
        }

        private bool CanSetParameters { get { return mController != null && mGameObject != null && isActiveAndEnabled; } }

        public void SetTrigger(string name)
        {
            if (CanSetParameters && !mTriggers.Contains(name))
                mTriggers.Add(name);
        }

        public void SetBool(string name, bool value)
        {
            if (CanSetParameters)
                mBools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return mBools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value)
        {
            if (CanSetParameters)
                mFloats[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (mController == null)
                return new AnimatorStateInfo();
            string state = CurrentState;
            float length = mController.StateLength(state);
            float normalized = length > 0 ? mStateTime / length : 1f;
            return new AnimatorStateInfo(state, length, normalized, mSpeed);
        }

        private string CurrentState
        {
            get { return mStateName ?? mController.DefaultState; }
        }

        private void Rebind()
        {
            mTriggers.Clear();
            mBools.Clear();
            mFloats.Clear();
            mStateName = null;
            mStateTime = 0f;
        }

        // Sent by the frame loop like any behaviour's message: Unity resets a disabled animator.
        private void OnDisable()
        {
            Rebind();
        }

        private void Advance(float deltaTime)
        {
            if (mController == null || !isActiveAndEnabled)
                return;
            if (mStateName == null)
                mStateName = mController.DefaultState;
            if (mTriggers.Count > 0)
            {
                mStateName = mController.StateForTrigger(mTriggers[mTriggers.Count - 1]);
                mStateTime = 0f;
                mTriggers.Clear();
                return;
            }
            mStateTime += deltaTime * mSpeed;
        }

        internal static void StepAll(float deltaTime)
        {
            sAnimators.RemoveAll(a => a.mDestroyed);
            foreach (Animator a in sAnimators.ToArray())
            {
                if (a.mGameObject != null && !a.mDestroyed)
                    a.Advance(deltaTime);
            }
        }

        internal static void ResetAll()
        {
            sAnimators.Clear();
        }
    }

    public struct Keyframe
    {
        private float mTime;
        private float mValue;

        public Keyframe(float time, float value)
        {
            mTime = time;
            mValue = value;
        }

        public float time
        {
            get { return mTime; }
            set { mTime = value; }
        }

        public float value
        {
            get { return mValue; }
            set { mValue = value; }
        }
    }

    /// <summary>
    /// Evaluate interpolates linearly between the keys and holds the end values outside them.
    /// </summary>
    public class AnimationCurve
    {
        private Keyframe[] mKeys;

        public AnimationCurve()
        {
            mKeys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            mKeys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(mKeys, (a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            if (mKeys.Length == 0)
                return 0f;
            if (time <= mKeys[0].time)
                return mKeys[0].value;
            for (int i = 1; i < mKeys.Length; i++)
            {
                Keyframe a = mKeys[i - 1];
                Keyframe b = mKeys[i];
                if (time <= b.time)
                {
                    float span = b.time - a.time;
                    return span > 0 ? a.value + (b.value - a.value) * (time - a.time) / span : b.value;
                }
            }
            return mKeys[mKeys.Length - 1].value;
        }
    }
}
