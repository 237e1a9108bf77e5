// Stand-in for UnityEngine.GameObject: components, tags, active state and the Awake/OnEnable/
// OnDisable order Unity keeps when objects are created, activated, reparented or deactivated, and
// OnDestroy when they are destroyed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each GameObject owns its component list, which always holds its Transform, and registers
    /// with FrameLoop when created. SetActive, AddComponent and reparenting hand the change to
    /// FrameLoop, which sends Awake, OnEnable and OnDisable. Clones are built in two steps,
    /// CloneStructure and then OnCreated. Destruction deactivates the tree and detaches it, then
    /// sends OnDestroy and unregisters each object depth first.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> mComponents = new List<Component>();
        [NonSerialized] private Transform mTransform;
        [NonSerialized] private bool mActiveSelf = true;
        [NonSerialized] internal string mSceneName;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = Array.Exists(components, t => t == typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            mTransform = (Transform)CreateComponent(transformType);
            FrameLoop.RegisterObject(this);
            foreach (Type t in components)
                AddComponent(t);
        }

        // A bare object for Instantiate; the caller fills it and calls OnCreated.
        private GameObject(Transform sourceTransform, Dictionary<Object, Object> map)
        {
            mTransform = (Transform)CreateComponent(sourceTransform.GetType());
            map[sourceTransform] = mTransform;
        }

        public Transform transform { get { return mTransform; } }

        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!mActiveSelf)
                    return false;
                Transform parent = mTransform.mParent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// A tag that is not defined just gives false here, whereas Unity logs an error.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in FrameLoop.sObjects)
            {
                if (!go.mDestroyed && go.tag == tag && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        /// <summary>
        /// The first active object with the name; a name with '/' is a path from a root object.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in FrameLoop.sObjects)
            {
                if (go.mDestroyed || !go.activeInHierarchy || go.name != path[path.Length - 1])
                    continue;
                Transform t = go.mTransform;
                int i = path.Length - 1;
                while (i > 0 && t.mParent != null && t.mParent.gameObject.name == path[i - 1])
                {
                    t = t.mParent;
                    i--;
                }
                if (i == 0 && (path.Length == 1 || t.mParent == null))
                    return go;
            }
            return null;
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            mActiveSelf = value;
            FrameLoop.OnActiveChanged(this, wasActive);
        }

        #region components
        private Component CreateComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            if (c is MonoBehaviour)
                FrameLoop.sBehaviours.Add((MonoBehaviour)c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(mTransform))
                    ReplaceTransform(type);
                return mTransform;
            }
            // Only the first type of each RequireComponent is added here, while Unity also adds
            // the second and third.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            }
            Component c = CreateComponent(type);
            if (activeInHierarchy)
                FrameLoop.ActivateComponent(c);
            return c;
        }

        private void ReplaceTransform(Type type)
        {
            Transform old = mTransform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.mGameObject = this;
            t.CopyTransformFrom(old);
            mComponents[mComponents.IndexOf(old)] = t;
            mTransform = t;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
            {
                if (c is T)
                    return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in mComponents)
            {
                if (c is T)
                    result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in mComponents)
            {
                if (c is T)
                    result.Add((T)(object)c);
            }
            foreach (Transform child in mTransform.mChildren)
                child.gameObject.CollectInChildren(result, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }
        #endregion

        #region clone and destroy
        internal GameObject CloneStructure(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(mTransform, map);
            map[this] = clone;
            clone.name = name;
            clone.tag = tag;
            clone.mActiveSelf = mActiveSelf;
            foreach (Component c in mComponents)
            {
                if (c is Transform)
                    continue;
                map[c] = clone.CreateComponent(c.GetType());
            }
            foreach (Transform child in mTransform.mChildren)
            {
                GameObject childClone = child.gameObject.CloneStructure(map);
                childClone.mTransform.mParent = clone.mTransform;
                clone.mTransform.mChildren.Add(childClone.mTransform);
            }
            return clone;
        }

        // Registers a freshly cloned hierarchy and runs Awake/OnEnable where it is active.
        internal void OnCreated()
        {
            RegisterTree();
            if (activeInHierarchy)
                FrameLoop.ActivateTree(this);
        }

        private void RegisterTree()
        {
            FrameLoop.RegisterObject(this);
            foreach (Transform child in mTransform.mChildren)
                child.gameObject.RegisterTree();
        }

        internal override void DestroyNow()
        {
            if (mDestroyed)
                return;
            if (activeInHierarchy)
                FrameLoop.DeactivateTree(this);
            mTransform.SetParentNoNotify(null);
            DestroyTree();
        }

        private void DestroyTree()
        {
            mDestroyed = true;
            foreach (Transform child in mTransform.mChildren.ToArray())
                child.gameObject.DestroyTree();
            foreach (Component c in mComponents)
            {
                if (c is MonoBehaviour && ((MonoBehaviour)c).mAwoken)
                    FrameLoop.SendMessage(c, "OnDestroy");
                c.mDestroyed = true;
                if (c is MonoBehaviour)
                    ((MonoBehaviour)c).StopAllCoroutines();
            }
            FrameLoop.UnregisterObject(this);
        }
        #endregion
    }
}
