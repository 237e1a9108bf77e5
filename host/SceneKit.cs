using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Helpers for building scene objects in code, as a scene file would hold them.
    /// </summary>
    public static class SceneKit
    {
        public static GameObject Go(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        public static GameObject UI(string name, Transform parent = null)
        {
            return Go(name, parent, typeof(RectTransform));
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Go(name, parent).AddComponent<T>();
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            var label = UI(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// A button whose click calls the named method on the target, as a scene's persistent listener.
        /// </summary>
        public static Button Btn(string name, Transform parent, Component target = null, string method = null)
        {
            var button = UI(name, parent).AddComponent<Button>();
            button.gameObject.AddComponent<Image>();
            if (target != null)
                button.onClick.AddPersistentListener(target, method);
            return button;
        }

        /// <summary>
        /// A prefab: an object kept under an inactive holder so that it gets no messages itself.
        /// </summary>
        public static GameObject Prefab(string name, Transform holder, params Type[] components)
        {
            return Go(name, holder, components);
        }

        public static GameObject Holder(string name)
        {
            var holder = Go(name);
            holder.SetActive(false);
            return holder;
        }

        public static Sprite Sprite(string name)
        {
            return new Sprite { name = name };
        }

        /// <summary>
        /// Does what loading a scene does for fields nothing was assigned to: strings, arrays and
        /// lists become empty, and every engine-object reference gets a child object of its own
        /// (named after the field) with that component. Game components stay for the builder.
        /// </summary>
        public static void AutoFill(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(c) != null)
                        continue;
                    object value = MakeValue(f.FieldType, f.Name, c.transform);
                    if (value != null)
                        f.SetValue(c, value);
                }
            }
        }

        public static void AutoFillTree(GameObject root)
        {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb.GetType().Assembly != typeof(Component).Assembly)
                    AutoFill(mb);
            }
        }

        private static object MakeValue(Type type, string name, Transform parent)
        {
            if (type == typeof(string))
                return string.Empty;
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                return Activator.CreateInstance(type);
            if (type == typeof(Sprite))
                return Sprite(name);
            if (type == typeof(Material))
                return new Material();
            if (type == typeof(GameObject))
                return UI(name, parent);
            if (type == typeof(Transform) || type == typeof(RectTransform))
                return UI(name, parent).transform;
            if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Component).Assembly && !type.IsAbstract)
                return UI(name, parent).AddComponent(type);
            return null;
        }
    }
}
