// Stand-in for UnityEngine (Unity 4 API): Input (mouse and keys set by the host; no touches) and the on-screen keyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only these key codes exist in this stub; Unity's KeyCode covers the whole keyboard plus
    /// mouse and joystick buttons, with these same numbers for F4 to F6.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        F4 = 285,
        F5 = 286,
        F6 = 287
    }

    public struct Touch
    {
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
    }

    public sealed class Input
    {
        static readonly HashSet<int> s_held = new HashSet<int>(), s_down = new HashSet<int>(), s_up = new HashSet<int>();
        const int Mouse = 100000; // mouse button ids sit beside key codes in the sets

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }

        public static bool GetMouseButton(int button) { return s_held.Contains(Mouse + button); }
        public static bool GetMouseButtonDown(int button) { return s_down.Contains(Mouse + button); }
        public static bool GetMouseButtonUp(int button) { return s_up.Contains(Mouse + button); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains((int)key); }

        internal static void SetMouseButton(int button, bool pressed) { Set(Mouse + button, pressed); }
        internal static void SetKey(KeyCode key, bool pressed) { Set((int)key, pressed); }

        static void Set(int id, bool pressed)
        {
            if (pressed && s_held.Add(id)) s_down.Add(id);
            if (!pressed && s_held.Remove(id)) s_up.Add(id);
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
        }

        internal static void Reset()
        {
            s_held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
            TouchScreenKeyboard.s_last = null;
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        NumberPad = 4
    }

    // The host types text into the keyboard opened last.
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard s_last;

        public string text;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            return s_last = new TouchScreenKeyboard { text = text ?? "" };
        }
    }
}
