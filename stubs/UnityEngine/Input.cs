// Stand-in for UnityEngine.Input: the host sets the keys, mouse buttons and mouse position that
// the game reads during the next frame; they are cleared when the frame ends.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        D = 100, M = 109, Q = 113, T = 116, W = 119,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        LeftAlt = 308
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>();
        private static readonly HashSet<int> sMouseDown = new HashSet<int>();
        private static readonly HashSet<int> sMouseUp = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Presses the keys for the next frame: each is held and went down in that frame.
        /// </summary>
        public static void PressKeys(params KeyCode[] keys)
        {
            foreach (KeyCode k in keys)
                sKeys.Add(k);
        }

        /// <summary>
        /// Presses (down) or releases (up) a mouse button in the next frame.
        /// </summary>
        public static void SetMouseButton(int button, bool down)
        {
            (down ? sMouseDown : sMouseUp).Add(button);
        }

        public static bool GetKey(KeyCode key) { return sKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return sKeys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return sMouseDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return sMouseUp.Contains(button); }

        internal static void EndFrame()
        {
            sKeys.Clear();
            sMouseDown.Clear();
            sMouseUp.Clear();
        }
    }
}
