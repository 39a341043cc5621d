// Stand-in for UnityEngine.Input: touches, mouse (simulated from the first touch, as on a phone) and keys, fed by the driver frame by frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        // What the player does in one frame: the fingers on the screen and the keys held.
        internal sealed class FrameState
        {
            public readonly List<Touch> touches = new List<Touch>();
            public readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        }

        static readonly Queue<FrameState> s_Queue = new Queue<FrameState>();
        static Touch[] s_Touches = new Touch[0];
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
        static bool s_Mouse, s_PrevMouse;
        static Vector3 s_MousePosition;

        /// <summary>
        /// multiTouchEnabled is never read in this stub, so every queued finger is reported even
        /// when it is false, unlike Unity, which then reports one touch.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        public static Vector3 mousePosition => s_MousePosition;
        /// <summary>
        /// Buttons other than 0 always give false in this stub, while Unity also reports the
        /// secondary and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_Mouse;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Mouse && !s_PrevMouse;
        public static bool GetMouseButtonUp(int button) => button == 0 && !s_Mouse && s_PrevMouse;

        /// <summary>
        /// GetKey(KeyCode.Mouse0) here only sees a Mouse0 placed in the queued keys and ignores the
        /// mouse simulated from touches, unlike Unity, where the mouse key codes follow the mouse
        /// buttons.
        /// </summary>
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_PrevKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Keys.Contains(key) && s_PrevKeys.Contains(key);
        public static bool GetKey(string name) => GetKey(ParseKey(name));
        public static bool GetKeyDown(string name) => GetKeyDown(ParseKey(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ParseKey(name));

        // Any key or mouse button (a finger counts as the mouse) held / pressed this frame.
        public static bool anyKey => s_Keys.Count > 0 || s_Mouse;
        public static bool anyKeyDown => GetMouseButtonDown(0) || AnyNewKey();
        static bool AnyNewKey() { foreach (var k in s_Keys) if (!s_PrevKeys.Contains(k)) return true; return false; }

        /// <summary>
        /// Unity's own key names such as "up" or "left shift" throw here, because only enum names
        /// (spaces removed) and single digits are mapped, while a numeric string such as "13"
        /// parses as the enum value.
        /// </summary>
        internal static KeyCode ParseKey(string name)
        {
            if (name != null && name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            if (name != null && Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- driver side ----
        internal static void Enqueue(FrameState state) => s_Queue.Enqueue(state);
        internal static int Queued => s_Queue.Count;

        // Start of a frame: the next queued state, or nothing touched and no key held.
        internal static void BeginFrame()
        {
            FrameState next = s_Queue.Count > 0 ? s_Queue.Dequeue() : null;
            s_PrevKeys = s_Keys;
            s_Keys = next != null ? new HashSet<KeyCode>(next.keys) : new HashSet<KeyCode>();
            s_Touches = next != null ? next.touches.ToArray() : new Touch[0];
            s_PrevMouse = s_Mouse;
            s_Mouse = false;
            if (s_Touches.Length > 0 && simulateMouseWithTouches)
            {
                s_MousePosition = s_Touches[0].position;
                s_Mouse = s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled;
            }
        }

        internal static void Reset()
        {
            s_Queue.Clear();
            s_Touches = new Touch[0];
            s_Keys = new HashSet<KeyCode>(); s_PrevKeys = new HashSet<KeyCode>();
            s_Mouse = s_PrevMouse = false;
            s_MousePosition = Vector3.zero;
        }
    }
}
