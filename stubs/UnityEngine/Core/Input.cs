// Stands for UnityEngine.Input (mouse, keys, axes, touches), fed by the host through Engine.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8, Return = 13, Space = 32, Comma = 44, Minus = 45, Period = 46,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, RightShift = 303, LeftShift = 304,
    }

    /// <summary>
    /// Unity also has Stationary (2); it never occurs here, as a held touch reads Moved on every
    /// later frame.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }

    public enum DeviceOrientation { Portrait = 1, LandscapeLeft = 3 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>Button and key edges set by the host between frames hold for the next frame only.</summary>
    public static class Input
    {
        internal static Vector3 s_Mouse;
        static Vector3 s_LastMouse, s_MouseDelta;
        static readonly bool[] s_Buttons = new bool[3], s_Down = new bool[3], s_Up = new bool[3], s_NextDown = new bool[3], s_NextUp = new bool[3];
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>(),
            s_NextKeysDown = new HashSet<KeyCode>(), s_NextKeysUp = new HashSet<KeyCode>();
        static readonly StringBuilder s_NextChars = new StringBuilder();
        static string s_Chars = "";
        static readonly List<Touch> s_Touches = new List<Touch>(), s_NextTouches = new List<Touch>();

        public static Vector3 mousePosition => s_Mouse;
        /// <summary>
        /// Always true here; Unity reports whether a mouse is actually present.
        /// </summary>
        public static bool mousePresent => true;
        public static string inputString => s_Chars;
        public static int touchCount => s_Touches.Count;
        public static Touch[] touches => s_Touches.ToArray();
        public static Touch GetTouch(int index) => touches[index];
        /// <summary>
        /// Always LandscapeLeft here; Unity reports the device's physical orientation.
        /// </summary>
        public static DeviceOrientation deviceOrientation => DeviceOrientation.LandscapeLeft;

        public static bool GetMouseButton(int button) => button < 3 && s_Buttons[button];
        public static bool GetMouseButtonDown(int button) => button < 3 && s_Down[button];
        public static bool GetMouseButtonUp(int button) => button < 3 && s_Up[button];
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_KeysUp.Contains(key);

        /// <summary>Horizontal/Vertical from the arrows and WASD, Mouse X/Y from the mouse delta (sensitivity 0.1), others 0.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                // Unity smooths these axes with the Input Manager's gravity and sensitivity; here
                // they jump straight between -1, 0 and 1.
                case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                case "Mouse X": return s_MouseDelta.x * 0.1f;
                case "Mouse Y": return s_MouseDelta.y * 0.1f;
                // Unknown names give 0 here; Unity throws an ArgumentException for an axis that is
                // not set up.
                default: return 0;
            }
        }

        static float Axis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1 : 0;

        internal static void SetButton(int button, bool down)
        {
            if (s_Buttons[button] == down) return;
            s_Buttons[button] = down;
            (down ? s_NextDown : s_NextUp)[button] = true;
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down ? !s_Keys.Add(key) : !s_Keys.Remove(key)) return;
            (down ? s_NextKeysDown : s_NextKeysUp).Add(key);
            if (!down) return;
            bool shift = GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift);
            // Shift changes only letters here; Unity's inputString gives the shifted character for
            // digits and punctuation too.
            if (key >= KeyCode.A && key <= KeyCode.Z) s_NextChars.Append(shift ? char.ToUpperInvariant((char)key) : (char)key);
            else if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9 || key is KeyCode.Space or KeyCode.Comma or KeyCode.Minus or KeyCode.Period) s_NextChars.Append((char)key);
            else if (key == KeyCode.Return) s_NextChars.Append('\n');
            else if (key == KeyCode.Backspace) s_NextChars.Append('\b');
        }

        /// <summary>A touch that goes down, moves or goes up (Ended) from the next frame on.</summary>
        internal static void SetTouch(int fingerId, Vector2 position, TouchPhase phase) =>
            s_NextTouches.Add(new Touch { fingerId = fingerId, position = position, phase = phase });

        internal static void BeginFrame()
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < s_Touches.Count; i++) s_Touches[i] = new Touch { fingerId = s_Touches[i].fingerId, position = s_Touches[i].position, phase = TouchPhase.Moved };
            foreach (var t in s_NextTouches)
            {
                int i = s_Touches.FindIndex(x => x.fingerId == t.fingerId);
                if (i < 0) s_Touches.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Began });
                else s_Touches[i] = t;
            }
            s_NextTouches.Clear();
            s_MouseDelta = s_Mouse - s_LastMouse;
            s_LastMouse = s_Mouse;
            for (int i = 0; i < 3; i++)
            {
                s_Down[i] = s_NextDown[i];
                s_Up[i] = s_NextUp[i];
                s_NextDown[i] = s_NextUp[i] = false;
            }
            Swap(s_KeysDown, s_NextKeysDown);
            Swap(s_KeysUp, s_NextKeysUp);
            s_Chars = s_NextChars.ToString();
            s_NextChars.Clear();
        }

        static void Swap(HashSet<KeyCode> now, HashSet<KeyCode> next)
        {
            now.Clear();
            now.UnionWith(next);
            next.Clear();
        }

        internal static void Reset()
        {
            BeginFrame();
            BeginFrame();
            s_Mouse = s_LastMouse = s_MouseDelta = Vector3.zero;
            System.Array.Clear(s_Buttons);
            s_Touches.Clear();
            s_Keys.Clear();
        }
    }
}
