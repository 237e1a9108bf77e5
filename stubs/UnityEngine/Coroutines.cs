// Stand-in for Unity's coroutines and yield instructions: a coroutine runs to its first yield at
// once, then the frame loop resumes it when what it yielded is satisfied (a frame, game seconds,
// a nested coroutine or iterator, a tween's completion, an AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        // True while the coroutine that yielded this must keep waiting.
        internal virtual bool KeepWaiting { get { return false; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool mIsDone;
        internal float mProgress;

        public bool isDone { get { return mIsDone; } }

        public float progress { get { return mProgress; } }

        internal override bool KeepWaiting { get { return !mIsDone; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator mRoot;
        private readonly MonoBehaviour mOwner;
        private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        private object mWaitingOn;
        private int mResumeFrame;
        private double mResumeTime;
        internal bool mDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mRoot = routine;
            mStack.Push(routine);
        }

        internal override bool KeepWaiting { get { return !mDone; } }

        internal void Stop()
        {
            mDone = true;
            mStack.Clear();
            mOwner.mCoroutines.Remove(this);
        }

        private bool Ready()
        {
            if (Time.frameCount < mResumeFrame)
                return false;
            if (mWaitingOn is WaitForSeconds)
                return Time.sTime + 1e-5 >= mResumeTime;
            YieldInstruction yi = mWaitingOn as YieldInstruction;
            return yi == null || !yi.KeepWaiting;
        }

        // Resumes the coroutine if what it waits on is done.
        internal void Step()
        {
            if (!mDone && Ready())
                Advance();
        }

        // Runs the iterator to its next yield.
        internal void Advance()
        {
            while (!mDone)
            {
                IEnumerator top = mStack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (mDone)
                    return;
                if (!moved)
                {
                    mStack.Pop();
                    if (mStack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }

                object current = top.Current;
                if (current is IEnumerator && !(current is YieldInstruction))
                {
                    mStack.Push((IEnumerator)current);
                    continue;
                }

                mWaitingOn = current;
                mResumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds)
                    mResumeTime = Time.sTime + ((WaitForSeconds)current).mSeconds;
                return;
            }
        }
    }
}
