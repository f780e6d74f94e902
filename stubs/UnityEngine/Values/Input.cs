// Stand-in for Unity's UnityEngine.Input (with Touch, TouchPhase, KeyCode): scripts read the input of
// the current frame, which the host (the player program or a test) sets before each frame through
// the simulation members below. EngineLoop calls EndFrame() at the end of every frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        // ---- Simulation API for the host ----

        /// <summary>
        /// The touches of the current frame, in order. At the end of each frame a Began or Moved
        /// touch becomes Stationary and an Ended or Canceled touch is removed,
        /// so a touch stays held until the host sets its phase to Ended.
        /// </summary>
        public static List<Touch> simulatedTouches = new List<Touch>();

        /// <summary>The mouse position in screen pixels (kept until changed).</summary>
        public static Vector3 simulatedMousePosition;

        /// <summary>The "Mouse ScrollWheel" axis for the current frame; set back to 0 at frame end.</summary>
        public static float simulatedWheel;

        static readonly HashSet<int> mouse = new HashSet<int>(), prevMouse = new HashSet<int>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();

        /// <summary>Presses (down=true) or releases a mouse button; it stays so until changed.</summary>
        public static void SimulateMouseButton(int button, bool down)
        {
            if (down) mouse.Add(button); else mouse.Remove(button);
        }

        /// <summary>Presses (down=true) or releases a key; it stays so until changed.</summary>
        public static void SimulateKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key); else keys.Remove(key);
        }

        /// <summary>Rolls the current frame's state into the previous one (called by EngineLoop).</summary>
        internal static void EndFrame()
        {
            prevMouse.Clear(); prevMouse.UnionWith(mouse);
            prevKeys.Clear(); prevKeys.UnionWith(keys);
            simulatedWheel = 0f;
            for (int i = simulatedTouches.Count - 1; i >= 0; i--)
            {
                Touch t = simulatedTouches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    simulatedTouches.RemoveAt(i);
                    continue;
                }
                t.phase = TouchPhase.Stationary;
                simulatedTouches[i] = t;
            }
        }

        /// <summary>Clears every input (for EngineLoop.Reset).</summary>
        internal static void Reset()
        {
            simulatedTouches = new List<Touch>();
            simulatedMousePosition = Vector3.zero;
            simulatedWheel = 0f;
            mouse.Clear(); prevMouse.Clear();
            keys.Clear(); prevKeys.Clear();
        }

        // ---- What scripts read ----

        public static Touch[] touches { get { return simulatedTouches.ToArray(); } }
        public static int touchCount { get { return simulatedTouches.Count; } }
        public static Touch GetTouch(int index) { return simulatedTouches[index]; }

        public static Vector3 mousePosition { get { return simulatedMousePosition; } }
        public static bool GetMouseButton(int button) { return mouse.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return mouse.Contains(button) && !prevMouse.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return !mouse.Contains(button) && prevMouse.Contains(button); }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !prevKeys.Contains(key); }

        /// <summary>"Mouse ScrollWheel" gives simulatedWheel; every other axis 0.</summary>
        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? simulatedWheel : 0f;
        }
    }
}
