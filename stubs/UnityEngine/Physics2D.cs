// Stand-in for UnityEngine's 2D colliders and trigger messages: each frame, before Update, every
// pair of live box colliders where at least one is a trigger is tested for overlap (world-space
// boxes, no rotation), and OnTriggerEnter2D/OnTriggerExit2D go to the behaviours of both objects
// when an overlap starts or ends. No rigidbody is needed, unlike Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every BoxCollider2D enters a static list from its constructor; once a frame the physics hook
    /// keeps the live ones, finds each overlapping pair on different objects with at least one
    /// trigger, and compares pair keys (both instance IDs packed into one long) with the previous
    /// frame's contacts. Pairs that ended get OnTriggerExit2D before new pairs get
    /// OnTriggerEnter2D, each sent to both objects. ResetAll empties both lists.
    /// </summary>
    public class Collider2D : Behaviour
    {
        private bool mIsTrigger;

        public bool isTrigger
        {
            get { return mIsTrigger; }
            set { mIsTrigger = value; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        private static readonly List<BoxCollider2D> sColliders = new List<BoxCollider2D>();

        private Vector2 mSize = Vector2.one;

        public BoxCollider2D()
        {
            sColliders.Add(this);
        }

        public Vector2 size
        {
            get { return mSize; }
            set { mSize = value; }
        }

        internal bool IsLive { get { return !mDestroyed && mGameObject != null && !mGameObject.mDestroyed && isActiveAndEnabled; } }

        // World-space box: size scaled by lossyScale around the position.
        private void GetBounds(out Vector2 min, out Vector2 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 pos = transform.position;
            float hx = Mathf.Abs(mSize.x * scale.x) / 2f;
            float hy = Mathf.Abs(mSize.y * scale.y) / 2f;
            min = new Vector2(pos.x - hx, pos.y - hy);
            max = new Vector2(pos.x + hx, pos.y + hy);
        }

        private static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector2 aMin, aMax, bMin, bMax;
            a.GetBounds(out aMin, out aMax);
            b.GetBounds(out bMin, out bMax);
            return aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y;
        }

        #region trigger step
        private sealed class Contact
        {
            public BoxCollider2D A;
            public BoxCollider2D B;
        }

        private static readonly List<Contact> sContacts = new List<Contact>();

        private static long Key(BoxCollider2D a, BoxCollider2D b)
        {
            return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
        }

        internal static void StepTriggers()
        {
            sColliders.RemoveAll(c => c.mDestroyed);
            var live = new List<BoxCollider2D>();
            foreach (BoxCollider2D c in sColliders)
            {
                if (c.IsLive)
                    live.Add(c);
            }

            // Overlapping pairs now, in collider order.
            var now = new List<Contact>();
            var nowKeys = new HashSet<long>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    BoxCollider2D a = live[i];
                    BoxCollider2D b = live[j];
                    if ((!a.isTrigger && !b.isTrigger) || a.mGameObject == b.mGameObject)
                        continue;
                    if (!Overlap(a, b))
                        continue;
                    now.Add(new Contact { A = a, B = b });
                    nowKeys.Add(Key(a, b));
                }
            }

            var oldKeys = new HashSet<long>();
            foreach (Contact c in sContacts)
                oldKeys.Add(Key(c.A, c.B));
            Contact[] ended = sContacts.FindAll(c => !nowKeys.Contains(Key(c.A, c.B))).ToArray();
            Contact[] started = now.FindAll(c => !oldKeys.Contains(Key(c.A, c.B))).ToArray();
            sContacts.Clear();
            sContacts.AddRange(now);

            foreach (Contact c in ended)
            {
                Send(c.A, c.B, "OnTriggerExit2D");
                Send(c.B, c.A, "OnTriggerExit2D");
            }
            foreach (Contact c in started)
            {
                Send(c.A, c.B, "OnTriggerEnter2D");
                Send(c.B, c.A, "OnTriggerEnter2D");
            }
        }

        // To every behaviour (enabled or not, as in Unity) on the receiver's object while that
        // object is alive and active.
        private static void Send(BoxCollider2D receiver, BoxCollider2D other, string message)
        {
            GameObject go = receiver.mGameObject;
            if (go == null || go.mDestroyed || !go.activeInHierarchy)
                return;
            foreach (Component c in go.mComponents.ToArray())
            {
                if (c is MonoBehaviour && !c.mDestroyed && !go.mDestroyed && go.activeInHierarchy)
                    FrameLoop.SendMessage(c, message, other);
            }
        }
        #endregion

        internal static void ResetAll()
        {
            sColliders.Clear();
            sContacts.Clear();
        }
    }

    internal static partial class EngineHooks
    {
        static partial void OnPhysicsStep()
        {
            BoxCollider2D.StepTriggers();
        }
    }
}
