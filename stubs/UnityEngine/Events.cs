// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and the persistent
// listeners a scene would hold (target object and method name), which Instantiate re-points to
// the clone's objects.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        private readonly List<KeyValuePair<Object, string>> mPersistentCalls = new List<KeyValuePair<Object, string>>();
        protected readonly List<UnityAction> mCalls = new List<UnityAction>();

        /// <summary>
        /// A listener as a scene file stores it: the method named on the target component.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            mPersistentCalls.Add(new KeyValuePair<Object, string>(target, methodName));
        }

        public void RemoveAllListeners()
        {
            mCalls.Clear();
        }

        protected void InvokePersistent()
        {
            foreach (var call in mPersistentCalls.ToArray())
            {
                if (call.Key is Component && call.Key != null)
                    FrameLoop.SendMessage((Component)call.Key, call.Value);
            }
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)System.Activator.CreateInstance(GetType(), true);
            foreach (var call in mPersistentCalls)
            {
                Object target;
                copy.mPersistentCalls.Add(new KeyValuePair<Object, string>(map.TryGetValue(call.Key, out target) ? target : call.Key, call.Value));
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

        public void RemoveListener(UnityAction call)
        {
            mCalls.Remove(call);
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
