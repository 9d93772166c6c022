// Stand-in for the engine's Input (UnityEngine): touches, the mouse, Fire1, the mouse axes and keys,
// as the console player sets them for each frame (SetTouches, SetMouse, SetKey are not engine API).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 rawPosition;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static Vector3 mouse;
        static Vector3 previousMouse;
        static readonly bool[] buttons = new bool[3];
        static readonly bool[] previousButtons = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttons[button] && !previousButtons[button]; }
        public static bool GetMouseButtonUp(int button) { return !buttons[button] && previousButtons[button]; }

        /// <summary>
        /// Only Fire1 is known, bound to the left mouse button; any other name gives false, unlike
        /// Unity, which throws for a button not set up in the input manager.
        /// </summary>
        public static bool GetButton(string name) { return name == "Fire1" && GetMouseButton(0); }
        public static bool GetButtonDown(string name) { return name == "Fire1" && GetMouseButtonDown(0); }
        public static bool GetButtonUp(string name) { return name == "Fire1" && GetMouseButtonUp(0); }

        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && previousKeys.Contains(key); }

        public static bool anyKey { get { return keys.Count > 0 || buttons.Any(b => b); } }

        /// <summary>Mouse X and Mouse Y: the mouse movement of this frame, scaled as the engine's axes are.</summary>
        public static float GetAxis(string axis)
        {
            // Other axis names, Horizontal and Vertical included, give 0 here, while Unity reads
            // their keys.
            if (axis == "Mouse X") return (mouse.x - previousMouse.x) * 0.1f;
            if (axis == "Mouse Y") return (mouse.y - previousMouse.y) * 0.1f;
            return 0f;
        }

        public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }

        public static void SetMouse(Vector3 position, bool leftHeld)
        {
            mouse = position;
            buttons[0] = leftHeld;
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) keys.Add(key); else keys.Remove(key);
        }

        /// <summary>Called by the frame loop after a frame: this frame's state becomes the previous one.</summary>
        public static void EndFrame()
        {
            previousMouse = mouse;
            for (int i = 0; i < buttons.Length; i++) previousButtons[i] = buttons[i];
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
        }

        public static void Clear()
        {
            touches = new Touch[0];
            for (int i = 0; i < buttons.Length; i++) { buttons[i] = false; previousButtons[i] = false; }
            keys.Clear(); previousKeys.Clear();
        }
    }
}
