// Stand-in for the Unity engine (UnityEngine.Input, KeyCode, Screen): set by the host (UnityHost.Host.Press, Release,
// SetMousePosition, PressKey, ReleaseKey, SetScreen). Down and Up are true in the one frame after the change.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only None and Escape are defined here, with Unity's values; Unity's KeyCode names every key,
    /// so no other key can be asked for.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        const int Buttons = 3;
        static readonly bool[] held = new bool[Buttons], pressed = new bool[Buttons], released = new bool[Buttons];
        static readonly bool[] frameHeld = new bool[Buttons], frameDown = new bool[Buttons], frameUp = new bool[Buttons];
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysReleased = new HashSet<KeyCode>(), frameKeysUp = new HashSet<KeyCode>();
        static Vector3 mouse;

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static bool GetMouseButton(int button)
        {
            return frameHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return frameDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return frameUp[button];
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return frameKeysUp.Contains(key);
        }

        // ---- the host's side ----

        internal static void SetMousePosition(Vector3 position)
        {
            mouse = position;
        }

        internal static void SetButton(int button, bool down)
        {
            if (held[button] == down)
                return;
            held[button] = down;
            if (down)
                pressed[button] = true;
            else
                released[button] = true;
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (keysHeld.Contains(key) == down)
                return;
            if (down)
            {
                keysHeld.Add(key);
            }
            else
            {
                keysHeld.Remove(key);
                keysReleased.Add(key);
            }
        }

        // What the host did since the last frame becomes this frame's state.
        internal static void BeginFrame()
        {
            for (int i = 0; i < Buttons; i++)
            {
                frameHeld[i] = held[i];
                frameDown[i] = pressed[i];
                frameUp[i] = released[i];
                pressed[i] = released[i] = false;
            }
            frameKeysUp.Clear();
            frameKeysUp.UnionWith(keysReleased);
            keysReleased.Clear();
        }

        internal static void Reset()
        {
            for (int i = 0; i < Buttons; i++)
                held[i] = pressed[i] = released[i] = frameHeld[i] = frameDown[i] = frameUp[i] = false;
            foreach (var set in new[] { keysHeld, keysReleased, frameKeysUp })
                set.Clear();
            mouse = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen stays at 1080 by 1920 pixels and 420 dpi until the host changes these fields;
        /// Unity reports the real display or window.
        /// </summary>
        internal static int m_Width = 1080, m_Height = 1920;
        internal static float m_Dpi = 420f;

        public static int width
        {
            get { return m_Width; }
        }

        public static int height
        {
            get { return m_Height; }
        }

        public static float dpi
        {
            get { return m_Dpi; }
        }
    }
}
