using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Carries out the player's commands, one a line:
    ///   click NAME          press and release the mouse on the object (its Button, or its collider's OnMouseDown/OnMouseUp)
    ///   drag FROM TO        drag from one object to another (board tiles, inventory slots)
    ///   mousedown [NAME]    press the mouse (on the object, if named) and keep it down
    ///   mouseup [NAME]      release the mouse
    ///   key CHORD           press keys together, e.g. Ctrl+T
    ///   wait SECONDS        let game time pass
    ///   print               print the screen
    /// NAME is an object's name or a path of names from a root ("Map/RoundMenu/Element1"); a name
    /// with spaces goes in quotes ("Tile [2:3]").
    /// Every input takes one frame.
    /// </summary>
    public class CommandRunner
    {
        public const float FrameTime = 1f / 30f;

        private readonly TextWriter mOutput;
        private GameObject mPressed;

        public CommandRunner(TextWriter output)
        {
            mOutput = output;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && FrameLoop.Running; i++)
                FrameLoop.Step(FrameTime);
        }

        public static void Wait(float seconds)
        {
            Step((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        public void Execute(string line)
        {
            string[] parts = Tokens(line);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
                return;

            switch (parts[0].ToLowerInvariant())
            {
                case "click":
                    Click(Need(parts, 1));
                    break;
                case "drag":
                    Drag(Need(parts, 1), Need(parts, 2));
                    break;
                case "mousedown":
                    Input.SetMouseButton(0, true);
                    if (parts.Length > 1)
                        Send(Find(parts[1]), "OnMouseDown");
                    Step();
                    break;
                case "mouseup":
                    Input.SetMouseButton(0, false);
                    if (parts.Length > 1)
                        Send(Find(parts[1]), "OnMouseUp");
                    Step();
                    break;
                case "key":
                    Input.PressKeys(ParseChord(Need(parts, 1)));
                    Step();
                    break;
                case "wait":
                    Wait(float.Parse(Need(parts, 1), CultureInfo.InvariantCulture));
                    break;
                case "print":
                    ScreenPrinter.Print(mOutput);
                    break;
                default:
                    throw new ArgumentException("unknown command: " + parts[0]);
            }
        }

        /// <summary>
        /// Words split on spaces; a name with spaces goes in quotes: "Tile [2:3]".
        /// </summary>
        private static string[] Tokens(string line)
        {
            var tokens = new System.Collections.Generic.List<string>();
            var current = new System.Text.StringBuilder();
            bool quoted = false;
            foreach (char c in line.Trim())
            {
                if (c == '"')
                    quoted = !quoted;
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (current.Length > 0)
                        tokens.Add(current.ToString());
                    current.Clear();
                }
                else
                    current.Append(c);
            }
            if (current.Length > 0)
                tokens.Add(current.ToString());
            return tokens.ToArray();
        }

        private static string Need(string[] parts, int index)
        {
            if (parts.Length <= index)
                throw new ArgumentException("'" + parts[0] + "' needs " + index + " argument(s)");
            return parts[index];
        }

        private static GameObject Find(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
                throw new ArgumentException("no active object named " + name);
            return go;
        }

        // Unity sends OnMouseDown and OnMouseEnter only to an enabled collider's object, and
        // OnMouseUp to the object that took the press; each to every behaviour, enabled or not.
        private void Send(GameObject go, string message, params object[] args)
        {
            if (message == "OnMouseUp")
            {
                go = mPressed;
                mPressed = null;
            }
            else
            {
                Collider2D collider = go.GetComponent<Collider2D>();
                if (collider == null || !collider.isActiveAndEnabled)
                    return;
                if (message == "OnMouseDown")
                    mPressed = go;
            }
            if (go == null)
                return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                FrameLoop.SendMessage(mb, message, args);
        }

        private void Click(string name)
        {
            GameObject go = Find(name);
            // The event system's part: an image that catches rays over the object takes the click.
            foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (ClickBlocker blocker in root.GetComponentsInChildren<ClickBlocker>())
                {
                    if (blocker.Covers == go && blocker.GetComponent<Image>().raycastTarget)
                        throw new ArgumentException(name + " is covered by " + blocker.name);
                }
            }
            Input.SetMouseButton(0, true);
            Send(go, "OnMouseDown");
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
                h.OnPointerDown(new PointerEventData());
            Step();

            Input.SetMouseButton(0, false);
            Send(go, "OnMouseUp");
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>())
                h.OnPointerUp(new PointerEventData());
            Button button = go.GetComponent<Button>();
            if (button != null && button.isActiveAndEnabled && button.interactable)
                button.onClick.Invoke();
            Step();
        }

        private void Drag(string fromName, string toName)
        {
            GameObject from = Find(fromName);
            GameObject to = Find(toName);
            var pointer = new PointerEventData { pointerDrag = from };

            Input.SetMouseButton(0, true);
            Send(from, "OnMouseDown");
            foreach (IPointerDownHandler h in from.GetComponents<IPointerDownHandler>())
                h.OnPointerDown(pointer);
            Step();

            Send(to, "OnMouseEnter");
            foreach (IDragHandler h in from.GetComponents<IDragHandler>())
                h.OnDrag(pointer);
            Step();

            Input.SetMouseButton(0, false);
            Send(from, "OnMouseUp");
            foreach (IPointerUpHandler h in from.GetComponents<IPointerUpHandler>())
                h.OnPointerUp(pointer);
            foreach (IDropHandler h in to.GetComponents<IDropHandler>())
                h.OnDrop(pointer);
            Step();
        }

        private static KeyCode[] ParseChord(string chord)
        {
            string[] names = chord.Split('+');
            var keys = new KeyCode[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                string n = names[i].Trim();
                if (n.Equals("ctrl", StringComparison.OrdinalIgnoreCase))
                    keys[i] = KeyCode.LeftControl;
                else if (n.Equals("shift", StringComparison.OrdinalIgnoreCase))
                    keys[i] = KeyCode.LeftShift;
                else if (n.Equals("alt", StringComparison.OrdinalIgnoreCase))
                    keys[i] = KeyCode.LeftAlt;
                else if (n.Length == 1 && char.IsDigit(n[0]))
                    keys[i] = KeyCode.Alpha0 + (n[0] - '0');
                else
                    keys[i] = (KeyCode)Enum.Parse(typeof(KeyCode), n, true);
            }
            return keys;
        }
    }

    /// <summary>
    /// On an image laid over another object: while the image catches rays, a click on that object
    /// lands on the image instead.
    /// </summary>
    public class ClickBlocker : MonoBehaviour
    {
        public GameObject Covers;
    }
}
