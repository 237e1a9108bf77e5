using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ToolBox
{
    /// <summary>
    /// A task that a DelayedTaskQueue runs as a coroutine; the base one does nothing.
    /// </summary>
    public class GeneralDelayedTask
    {
        public virtual IEnumerator Run()
        {
            yield break;
        }
    }

    /// <summary>
    /// Runs queued tasks one after another as coroutines of the owner; the owner calls Update
    /// every frame.
    /// </summary>
    public class DelayedTaskQueue
    {
        protected MonoBehaviour mOwner;
        protected LinkedList<GeneralDelayedTask> mTasks = new LinkedList<GeneralDelayedTask>();
        protected GeneralDelayedTask mCurrentTask;

        public DelayedTaskQueue(MonoBehaviour owner)
        {
            mOwner = owner;
        }

        public void AddDelayedTask(GeneralDelayedTask task)
        {
            mTasks.AddLast(task);
        }

        /// <summary>
        /// Starts the next task when none is running.
        /// </summary>
        public void Update()
        {
            if (mCurrentTask != null || mTasks.Count == 0)
            {
                return;
            }

            mCurrentTask = mTasks.First.Value;
            mTasks.RemoveFirst();
            mOwner.StartCoroutine(RunTask(mCurrentTask));
        }

        protected IEnumerator RunTask(GeneralDelayedTask task)
        {
            yield return mOwner.StartCoroutine(task.Run());
            if (mCurrentTask == task)
            {
                mCurrentTask = null;
            }
        }

        /// <summary>
        /// The running task and the waiting ones of type T.
        /// </summary>
        public List<GeneralDelayedTask> GetTasksOfType<T>() where T : GeneralDelayedTask
        {
            List<GeneralDelayedTask> result = new List<GeneralDelayedTask>();
            if (mCurrentTask is T)
            {
                result.Add(mCurrentTask);
            }
            foreach (GeneralDelayedTask task in mTasks)
            {
                if (task is T)
                {
                    result.Add(task);
                }
            }
            return result;
        }

        /// <summary>
        /// Drops the waiting tasks and lets the queue start anew; a running task finishes on its own.
        /// </summary>
        public void Clear()
        {
            mTasks.Clear();
            mCurrentTask = null;
        }
    }
}
