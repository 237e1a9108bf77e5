// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and the persistent
// listeners a scene would hold (target object and method name), which Instantiate re-points to
// the clone's objects.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Invoke runs the persistent calls first, finding component methods by name and argument count
    /// through FrameLoop.SendMessage. It then runs a snapshot of the runtime listeners, logging
    /// each exception so that later listeners still run.
    /// </summary>
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        private readonly List<PersistentCall> mPersistentCalls = new List<PersistentCall>();
        protected readonly List<UnityAction> mCalls = new List<UnityAction>();

        private class PersistentCall
        {
            public Object Target;
            public string Method;
            public object Argument;
        }

        /// <summary>
        /// A listener as a scene file stores it: the method named on the target component, with
        /// an optional constant argument.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            mPersistentCalls.Add(new PersistentCall { Target = target, Method = methodName, Argument = argument });
        }

        public void RemoveAllListeners()
        {
            mCalls.Clear();
        }

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in mPersistentCalls.ToArray())
            {
                if (call.Target == null)
                    continue;
                object[] args = call.Argument == null ? new object[0] : new[] { call.Argument };
                if (call.Target is Component)
                    FrameLoop.SendMessage((Component)call.Target, call.Method, args);
                else
                    call.Target.GetType().GetMethod(call.Method, System.Array.ConvertAll(args, a => a.GetType())).Invoke(call.Target, args);
            }
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)System.Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in mPersistentCalls)
            {
                Object target;
                copy.mPersistentCalls.Add(new PersistentCall { Target = map.TryGetValue(call.Target, out target) ? target : call.Target, Method = call.Method, Argument = call.Argument });
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            mCalls.Add(call);
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in mCalls.ToArray())
            {
                try
                {
                    call();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
