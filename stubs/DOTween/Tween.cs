// Stand-in for DOTween's core: Tween, Tweener, TweenerCore, the Ease and LoopType enums, the
// DOTween entry class and the manager that the frame loop steps once per frame by game time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Numbered as in DOTween, so a serialized or unset (0) value means the same thing.
    public enum Ease
    {
        Linear = 1,
        InSine = 2,
        OutQuad = 6,
        InOutQuad = 7,
        InCubic = 8,
        InBack = 26
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public interface IDOTweenInit
    {
    }

    public static class DOTween
    {
        private sealed class InitResult : IDOTweenInit
        {
        }

        public static IDOTweenInit Init()
        {
            return new InitResult();
        }
    }

    public abstract class Tween
    {
        internal object mTarget;
        internal float mDuration;
        internal Ease mEase = Ease.OutQuad;
        internal int mLoops = 1;
        internal LoopType mLoopType = LoopType.Restart;
        internal TweenCallback mOnComplete;
        internal bool mActive = true;
        internal bool mPaused;
        internal bool mComplete;
        private int mLoopIndex;
        private double mLoopTime;

        // Writes the value at k, where 0 is the start value and 1 the end value (beyond for
        // overshooting eases).
        internal abstract void Write(float k);

        internal bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object o = mTarget as UnityEngine.Object;
                return (object)o != null && o == null;
            }
        }

        // Moves the clock on by dt and writes the value; completes at the end of the last loop.
        internal void Advance(float dt)
        {
            if (mDuration <= 0f)
            {
                Complete();
                return;
            }
            mLoopTime += dt;
            // A small tolerance, so summed frame times that fall just short still end the loop.
            while (mLoopTime + 1e-5 >= mDuration)
            {
                if (mLoops >= 0 && mLoopIndex + 1 >= mLoops)
                {
                    Complete();
                    return;
                }
                mLoopTime = Math.Max(0.0, mLoopTime - mDuration);
                mLoopIndex++;
            }
            float f = (float)(mLoopTime / mDuration);
            if (mLoopType == LoopType.Yoyo && mLoopIndex % 2 == 1)
                f = 1f - f;
            Write(EaseCurves.Evaluate(mEase, f));
        }

        // Writes the end value, removes the tween and fires OnComplete once.
        internal void Complete()
        {
            if (!mActive)
                return;
            float k = 1f;
            if (mLoops > 0 && mLoopType == LoopType.Yoyo)
                k = mLoops % 2 == 0 ? 0f : 1f;
            Write(k);
            mComplete = true;
            Remove();
            if (mOnComplete == null)
                return;
            // As DOTween's safe mode: an exception in a callback is reported as a warning.
            try
            {
                mOnComplete();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween safe mode captured an error in OnComplete: " + e.GetType().Name + ": " + e.Message);
            }
        }

        internal void Remove()
        {
            mActive = false;
            TweenManager.sTweens.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // What WaitForCompletion returns: waits while the tween is neither complete nor killed.
    internal sealed class TweenWait : YieldInstruction
    {
        private readonly Tween mTween;

        internal TweenWait(Tween tween)
        {
            mTween = tween;
        }

        internal override bool KeepWaiting { get { return mTween.mActive; } }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> sTweens = new List<Tween>();

        internal static void Add(Tween t, object target, float duration)
        {
            t.mTarget = target;
            t.mDuration = duration;
            sTweens.Add(t);
        }

        // Tweens created during a step (by an OnComplete, say) are not in the snapshot and start
        // on the next step.
        internal static void Step(float dt)
        {
            foreach (Tween t in sTweens.ToArray())
            {
                if (!t.mActive || t.mPaused)
                    continue;
                if (t.TargetDestroyed)
                {
                    t.Remove();
                    continue;
                }
                try
                {
                    t.Advance(dt);
                }
                catch (Exception e)
                {
                    // A setter that throws ends its tween.
                    Debug.LogException(e);
                    t.Remove();
                }
            }
        }

        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in sTweens.ToArray())
            {
                if (t.mActive && ReferenceEquals(t.mTarget, target))
                {
                    TweenExtensions.Kill(t, complete);
                    count++;
                }
            }
            return count;
        }

        internal static void Reset()
        {
            foreach (Tween t in sTweens)
                t.mActive = false;
            sTweens.Clear();
        }
    }

    // Robert Penner's easing equations on t in [0, 1].
    internal static class EaseCurves
    {
        private const float BackOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.InBack:
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                default:
                    // OutQuad, DOTween's default, also for an unset (0) value.
                    return -t * (t - 2f);
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>
    /// A tween of one value: the value at k comes from the start value captured at creation.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<float, T1> mValueAt;
        private readonly Action<T1> mSetter;

        internal TweenerCore(Func<float, T1> valueAt, Action<T1> setter)
        {
            mValueAt = valueAt;
            mSetter = setter;
        }

        internal override void Write(float k)
        {
            mSetter(mValueAt(k));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct FloatOptions
    {
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    public struct ControlPoint
    {
    }
}

namespace UnityEngine
{
    internal static partial class EngineHooks
    {
        static partial void OnTweenStep(float deltaTime)
        {
            DG.Tweening.TweenManager.Step(deltaTime);
        }

        static partial void OnTweenReset()
        {
            DG.Tweening.TweenManager.Reset();
        }
    }
}
