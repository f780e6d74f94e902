// The camera followers and the typewriter text.
using System.Reflection;
using GameKit.Base;
using GameKit.UIExtensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.GameKitTests
{
    public class FollowAndTextTests
    {
        [Fact]
        public void CamerasMoveTowardTheirTargets()
        {
            // Resets input and the engine so nothing left from another run moves the camera.
            Kit.Fresh();
            var target = new GameObject("target").transform;
            var follow = new GameObject("camera").AddComponent<SmoothFollow>();
            follow.target = target;
            follow.directionTarget = target;
            follow.smoothMode = SmoothMode.Linear;
            EngineLoop.Step();
            // 20% of the way to 10 behind and 5 above the target: height 1 of 5, then 20% of that.
            Kit.Near(new Vector3(0, 0.2f, -2), follow.transform.position);
            // After 300 frames the camera sits at its full offset, 10 behind and 5 above the
            // target.
            Kit.Frames(300);
            Kit.Near(new Vector3(0, 5, -10), follow.transform.position);

            follow.smoothMode = SmoothMode.Damping;
            // Moving the target to z = 10 makes the damped camera cover part of the way after one
            // frame, landing between −10 and 0. Five more seconds bring it to 10 − 10 = 0.
            target.position = new Vector3(0, 0, 10);
            EngineLoop.Step();
            var z = follow.transform.position.z;
            Assert.True(z > -10 && z < 0);
            EngineLoop.Run(5);
            Kit.Near(new Vector3(0, 5, 0), follow.transform.position);

            var follow2D = new GameObject("camera2D").AddComponent<SmoothFollow2D>();
            follow2D.transform.position = new Vector3(0, 0, -10);
            follow2D.target = new GameObject("target2D").transform;
            follow2D.target.position = new Vector3(10, 3, 0);
            follow2D.distance = 2;
            follow2D.smoothMode = SmoothMode2D.Linear;
            EngineLoop.Step();
            // The 2D camera keeps z and starts by holding its height at 0. It moves 20% toward 10
            // − 2 = 8, which gives x = 1.6 after one frame.
            Kit.Near(new Vector3(1.6f, 0, -10), follow2D.transform.position);
            follow2D.smoothMode = SmoothMode2D.Damping;
            follow2D.holdHeight = false;
            // The height is damped twice (the wanted height, then the position), so it lags.
            EngineLoop.Run(20);
            // After 20 seconds x reaches 10 − 2 = 8, and with height no longer held y reaches the
            // target's 3.
            Kit.Near(new Vector3(8, 3, -10), follow2D.transform.position);
        }

        [Fact]
        public void TextPrinterTypesOneCharacterAtATimeAndSkipShowsAll()
        {
            Kit.Fresh();
            var go = new GameObject("label");
            var label = go.AddComponent<Text>();
            label.text = "Hello";
            var printer = go.AddComponent<TextPrinter>();
            // Sets five characters per second through the private field, so one character appears
            // every 0.2 seconds.
            typeof(TextPrinter).GetField("printPerSecond", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(printer, 5);
            // The printer starts disabled, and enabling it starts typing.
            Assert.False(printer.enabled);

            printer.enabled = true;
            EngineLoop.Step();
            Assert.Equal("H", label.text);
            Assert.True(printer.IsPrinting());
            // At five characters a second, 0.3 seconds adds exactly one more character.
            EngineLoop.Run(0.3f);
            Assert.Equal("He", label.text);

            // Skipping fills in the whole text at once and ends the typing.
            printer.Skip();
            Assert.Equal("Hello", label.text);
            Assert.False(printer.IsPrinting());

            // Disabled and enabled again, it types the text again from the start.
            printer.enabled = false;
            // Disabling blanks the label, and enabling types from the first character again.
            Assert.Equal("", label.text);
            printer.enabled = true;
            EngineLoop.Step();
            Assert.Equal("H", label.text);

            // Disabled while typing, it stops and the label stays blank.
            printer.enabled = false;
            EngineLoop.Run(1);
            Assert.Equal("", label.text);
            Assert.False(printer.IsPrinting());
        }
    }
}
