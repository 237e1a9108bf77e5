// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour, Transform and RectTransform:
// the parent/child hierarchy with local and world positions, component lookups, the enabled flag
// and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components pass names, tags and lookups to their GameObject, and behaviours send enable
    /// changes and coroutine work through FrameLoop. Transforms find world position and scale by
    /// walking up the parent chain.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }

        public Transform transform { get { return mGameObject.transform; } }

        public override string name
        {
            get { return mGameObject.name; }
            set { mGameObject.name = value; }
        }

        public bool CompareTag(string tag) { return mGameObject.CompareTag(tag); }
        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

        /// <summary>
        /// Destroying a Transform returns silently here, whereas Unity refuses with a logged error.
        /// Other behaviours get only OnDisable, not the OnDestroy that Unity sends to a destroyed
        /// behaviour.
        /// </summary>
        internal override void DestroyNow()
        {
            if (mDestroyed || this is Transform)
                return;
            if (this is Behaviour && mGameObject.activeInHierarchy)
                FrameLoop.DeactivateComponent(this);
            mGameObject.mComponents.Remove(this);
            mDestroyed = true;
            if (this is MonoBehaviour)
                ((MonoBehaviour)this).StopAllCoroutines();
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mEnabledState;
        [NonSerialized] internal bool mStarted;
        private bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                if (mGameObject == null || !mGameObject.activeInHierarchy)
                    return;
                if (value)
                    FrameLoop.ActivateComponent(this);
                else
                    FrameLoop.DeactivateComponent(this);
            }
        }

        public bool isActiveAndEnabled { get { return mEnabled && mGameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!mGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            mCoroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in mCoroutines.ToArray())
            {
                if (co.mRoot == routine)
                    co.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in mCoroutines.ToArray())
                co.Stop();
        }
    }

    /// <summary>
    /// Positions compose with the parents' positions and scales; rotation is kept but not applied
    /// to children.
    /// </summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal readonly List<Transform> mChildren = new List<Transform>();
        private Vector3 mLocalPosition;
        private Vector3 mLocalScale = Vector3.one;
        private Vector3 mLocalEulerAngles;

        internal virtual void CopyTransformFrom(Transform other)
        {
            mParent = other.mParent;
            mChildren.AddRange(other.mChildren);
            if (mParent != null)
                mParent.mChildren[mParent.mChildren.IndexOf(other)] = this;
            foreach (Transform child in mChildren)
                child.mParent = this;
            mLocalPosition = other.mLocalPosition;
            mLocalScale = other.mLocalScale;
            mLocalEulerAngles = other.mLocalEulerAngles;
        }

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return mLocalEulerAngles; }
            set { mLocalEulerAngles = value; }
        }

        public Vector3 lossyScale
        {
            get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
        }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 localPoint)
        {
            return position + Vector3.Scale(lossyScale, localPoint);
        }

        public Vector3 InverseTransformPoint(Vector3 worldPoint)
        {
            Vector3 s = lossyScale;
            Vector3 d = worldPoint - position;
            return new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
        }

        public void Translate(Vector3 translation)
        {
            position = position + translation;
        }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return mChildren.Count; } }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        public void SetSiblingIndex(int index)
        {
            if (mParent == null)
                return;
            List<Transform> siblings = mParent.mChildren;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPos = position;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SetParentNoNotify(parent);
            if (worldPositionStays)
            {
                position = worldPos;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                mLocalScale = new Vector3(ps.x != 0 ? worldScale.x / ps.x : 0, ps.y != 0 ? worldScale.y / ps.y : 0, ps.z != 0 ? worldScale.z / ps.z : 0);
            }
            FrameLoop.OnActiveChanged(gameObject, wasActive);
        }

        internal void SetParentNoNotify(Transform parent)
        {
            if (mParent != null)
                mParent.mChildren.Remove(this);
            mParent = parent;
            if (parent != null)
                parent.mChildren.Add(this);
        }
    }

    /// <summary>
    /// anchoredPosition is the local x/y; rect is sizeDelta around the centre.
    /// </summary>
    public class RectTransform : Transform
    {
        private Vector2 mSizeDelta = new Vector2(100, 100);

        internal override void CopyTransformFrom(Transform other)
        {
            base.CopyTransformFrom(other);
            RectTransform rt = other as RectTransform;
            if (rt != null)
                mSizeDelta = rt.mSizeDelta;
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return mSizeDelta; }
            set { mSizeDelta = value; }
        }

        /// <summary>
        /// There are no anchors or pivot here, so sizeDelta is the whole size. In Unity it is the
        /// size beyond the anchors' rectangle, and rect also depends on the pivot.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-mSizeDelta.x / 2f, -mSizeDelta.y / 2f, mSizeDelta.x, mSizeDelta.y); }
        }
    }
}
