// Stand-in for UnityEngine.Input: the host sets the keys, mouse buttons and mouse position that
// the game reads during the next frame; they are cleared when the frame ends.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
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
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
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
