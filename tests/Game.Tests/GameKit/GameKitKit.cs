// Shared helpers of the GameKit tests: a fresh engine, input for one frame, waiting on socket threads,
// and a controller that records the gestures it gets.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using GameKit.Controller;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameKitTests
{
    static class Kit
    {
        public static void Fresh(RuntimePlatform platform = RuntimePlatform.Android)
        {
            // Clears the touches, wheel, mouse button and Escape key before resetting the engine,
            // so the first frame after the reset sees no leftover input.
            Input.simulatedTouches.Clear();
            Input.simulatedWheel = 0;
            Input.SimulateMouseButton(0, false);
            Input.SimulateKey(KeyCode.Escape, false);
            // After the reset, one frame is run, and only then is the platform set; Android is
            // used when none is given.
            EngineLoop.Reset();
            EngineLoop.Step();
            Application.platform = platform;
        }

        public static void Frames(int n)
        {
            for (var i = 0; i < n; i++) EngineLoop.Step();
        }

        /// <summary>
        /// Position and button are set before the frame, so both are read in the same frame.
        /// </summary>
        public static void Mouse(float x, float y, bool down)
        {
            Input.simulatedMousePosition = new Vector3(x, y, 0);
            Input.SimulateMouseButton(0, down);
            EngineLoop.Step();
        }

        /// <summary>
        /// Replaces all touches for one frame. Each touch gets its index as finger id and sits at y
        /// = 100.
        /// </summary>
        public static void Touches(params (TouchPhase phase, float x)[] touches)
        {
            Input.simulatedTouches.Clear();
            for (var i = 0; i < touches.Length; i++)
                Input.simulatedTouches.Add(new Touch { fingerId = i, position = new Vector2(touches[i].x, 100), phase = touches[i].phase });
            EngineLoop.Step();
        }

        // Polls a condition set by a socket thread, without running frames.
        public static void WaitFor(Func<bool> condition)
        {
            // Sleeps 5 ms between checks and stops after 5 seconds. The final assert checks the
            // condition once more, so a timeout fails the check.
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < 5000) Thread.Sleep(5);
            Assert.True(condition());
        }

        public static void Near(Vector3 expected, Vector3 actual)
        {
            // Passes when the two points are less than 0.01 apart.
            Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");
        }
    }

    /// <summary>
    /// Records each gesture callback by name, in the order received. Zoom also records its
    /// distance.
    /// </summary>
    class GestureLog : InputController
    {
        readonly List<string> events = new List<string>();

        /// <summary>
        /// Returns the gestures recorded so far, separated by spaces, and clears them so the next
        /// call sees only new ones.
        /// </summary>
        public string Take()
        {
            var text = string.Join(" ", events);
            events.Clear();
            return text;
        }

        public void OnDown(Vector3 point) { events.Add("Down"); }
        public void OnUp(Vector3 point) { events.Add("Up"); }
        public void OnClick(Vector3 point) { events.Add("Click"); }
        public void OnFlip(Vector3 point, Vector3 direction, float distance) { events.Add("Flip"); }
        public void OnMove(Vector3 point, Vector3 direction, float distance) { events.Add("Move"); }
        public void OnStay(Vector3 point) { events.Add("Stay"); }
        public void OnZoom(float distance) { events.Add("Zoom " + distance); }
    }
}
