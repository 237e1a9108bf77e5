// Stand-in for UnityEngine.Object and ScriptableObject: names, instance ids, Unity's null
// comparison for destroyed objects, Instantiate (a deep clone of a GameObject hierarchy that
// re-points references inside the clone) and Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int sNextInstanceId;

        [NonSerialized] private readonly int mInstanceId = ++sNextInstanceId;
        [NonSerialized] private string mName = string.Empty;
        [NonSerialized] internal bool mDestroyed;

        public virtual string name
        {
            get { return mName; }
            set { mName = value ?? string.Empty; }
        }

        public int GetInstanceID()
        {
            return mInstanceId;
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.mDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            // An object equals itself only, destroyed or not; a destroyed one also equals null.
            if (other == null)
                return mDestroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return mInstanceId;
        }

        public override string ToString()
        {
            // This stub puts the short type name in brackets, unlike Unity, which prints the full
            // type name with its namespace, as in "Main Camera (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        #region instantiate
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is ignored here, unlike Unity, which sets the clone's rotation
            // from it.
            return (T)Clone(original, null, position);
        }

        private static Object Clone(Object original, Transform parent, Vector3? position)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject sourceGo = original as GameObject;
            if (sourceGo == null && original is Component)
                sourceGo = ((Component)original).gameObject;

            if (sourceGo == null)
            {
                // An asset such as a ScriptableObject: a field copy.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var assetMap = new Dictionary<Object, Object> { { original, copy } };
                CopyFields(original, copy, assetMap);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject cloneGo = sourceGo.CloneStructure(map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            }
            cloneGo.name = sourceGo.name + "(Clone)";

            if (parent != null)
                cloneGo.transform.SetParent(parent, false);
            if (position.HasValue)
                cloneGo.transform.position = position.Value;

            cloneGo.OnCreated();
            return map[original];
        }

        /// <summary>
        /// Copies what Unity serializes: public or [SerializeField] fields of serializable types for
        /// game scripts, every field not marked [NonSerialized] for the stand-in's own types.
        /// </summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    if (!engineType && !IsSerializableType(f.FieldType))
                        continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(Object).Assembly)
                return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
                return null;
            Object o = value as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
                return value;
            if (value is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map));
                return list;
            }
            if (value is Events.UnityEventBase ev)
                return ev.CloneFor(map);
            if (t.IsValueType || t.Assembly == typeof(Object).Assembly)
                return value;
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
        #endregion

        #region destroy
        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            FrameLoop.ScheduleDestroy(obj);
        }

        internal virtual void DestroyNow()
        {
            mDestroyed = true;
        }
        #endregion
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only the constructor runs here, unlike Unity's CreateInstance, which also calls
            // Awake and OnEnable on the new instance.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
