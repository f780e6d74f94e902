// Gestures from the mouse on a desktop platform and from touches on Android, through
// InputBase and GameKit's dispatchers.
using GameKit.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameKitTests
{
    public class InputTests
    {
        /// <summary>
        /// Overrides the back-key and multi-touch hooks to count exits and record how many touches
        /// the multi-touch start saw.
        /// </summary>
        class TouchProbe : InputBase
        {
            public int exits;
            public int multiBegan;

            public override void OnAndroidExit() { exits++; }
            public override void OnMutiTouchBegin(Touch[] touchs) { multiBegan = touchs.Length; }
        }

        [Fact]
        public void MouseGivesClickFlipMoveStayAndZoom()
        {
            Kit.Fresh(RuntimePlatform.WindowsPlayer);
            var log = new GestureLog();
            new GameObject("input").AddComponent<InputBase>().SetInputController(log);

            // A 1 px move between down and up ends in Click, while the 100 px move below ends in
            // Flip instead.
            Kit.Mouse(100, 100, true);
            Kit.Mouse(101, 100, false);
            Assert.Equal("Down Up Click", log.Take());

            Kit.Mouse(100, 100, true);
            Kit.Mouse(200, 100, false);
            Assert.Equal("Down Up Flip", log.Take());

            // Holding the button while moving sends Move; holding it still on the next frame sends
            // Stay.
            Kit.Mouse(100, 100, true);
            Kit.Mouse(150, 100, true);
            Kit.Mouse(150, 100, true);
            Assert.Equal("Down Move Stay", log.Take());
            // Held frames log further events that this test does not check, so Take empties the
            // log before the release.
            Kit.Frames(6);
            log.Take();
            Kit.Mouse(150, 100, false);
            Assert.Equal("Up", log.Take());

            // The wheel goes back to 0 after one step so later frames send no more Zoom.
            Input.simulatedWheel = 0.5f;
            EngineLoop.Step();
            Input.simulatedWheel = 0;
            Assert.Equal("Zoom 0.5", log.Take());
        }

        [Fact]
        public void TouchesGiveGesturesAndEscapeExits()
        {
            Kit.Fresh(RuntimePlatform.Android);
            var log = new GestureLog();
            var probe = new GameObject("input").AddComponent<TouchProbe>();
            probe.SetInputController(log);

            // As with the mouse, values 1 apart give Click and 200 apart give Flip.
            Kit.Touches((TouchPhase.Began, 100));
            Kit.Touches((TouchPhase.Ended, 101));
            Assert.Equal("Down Up Click", log.Take());

            Kit.Touches((TouchPhase.Began, 100));
            Kit.Touches((TouchPhase.Ended, 300));
            Assert.Equal("Down Up Flip", log.Take());

            Kit.Touches((TouchPhase.Stationary, 100), (TouchPhase.Began, 500));
            Assert.Equal(2, probe.multiBegan);

            // With no touches left, Escape held for three frames still counts as a single exit.
            Kit.Touches();
            Input.SimulateKey(KeyCode.Escape, true);
            Kit.Frames(3);
            Input.SimulateKey(KeyCode.Escape, false);
            Assert.Equal(1, probe.exits);
        }
    }
}
