// Stand-in for the host side of the Unity player: starts the first scene, ticks frames and turns
// typed commands into input, button presses and dialog answers; `ui` prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace HeadlessPlayer
{
    public class PlayerSession
    {
        readonly TextWriter output;

        public PlayerSession(TextWriter output)
        {
            this.output = output;
        }

        public void Start(string saveDir, string firstScene = "Startup")
        {
            if (!string.IsNullOrEmpty(saveDir))
            {
                Directory.CreateDirectory(saveDir);
                Application.persistentDataPath = Path.GetFullPath(saveDir);
            }
            EngineLoop.StartScene(firstScene);
            EngineLoop.Step();
        }

        /// <summary>Runs one command line; returns false once the game has quit.</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return !EngineLoop.hasQuit;
            output.WriteLine("> " + line);
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "wait":
                    EngineLoop.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    var xy = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Tap(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
                    break;
                case "click":
                    Click(argument);
                    break;
                case "back":
                    Input.SimulateKey(KeyCode.Escape, true);
                    EngineLoop.Step();
                    Input.SimulateKey(KeyCode.Escape, false);
                    EngineLoop.Step();
                    break;
                case "answer":
                    if (!NativePopups.Answer(argument)) output.WriteLine("no open dialog takes \"" + argument + "\"");
                    EngineLoop.Step();
                    break;
                case "pause":
                    EngineLoop.Pause(true);
                    break;
                case "resume":
                    EngineLoop.Pause(false);
                    EngineLoop.Step();
                    break;
                case "ui":
                    PrintUi();
                    break;
                case "quit":
                    EngineLoop.Quit();
                    break;
                default:
                    output.WriteLine("unknown command: " + command);
                    break;
            }
            return !EngineLoop.hasQuit;
        }

        public void Tap(Vector2 point)
        {
            var touch = new Touch { fingerId = 0, position = point, phase = TouchPhase.Began, tapCount = 1 };
            Input.simulatedMousePosition = point;
            Input.simulatedTouches.Clear();
            Input.simulatedTouches.Add(touch);
            EngineLoop.Step();
            touch.phase = TouchPhase.Ended;
            Input.simulatedTouches.Clear();
            Input.simulatedTouches.Add(touch);
            EngineLoop.Step();
            Input.simulatedTouches.Clear();
            EngineLoop.Step();
        }

        /// <summary>Presses the n-th active button or toggle whose path ends with the given path.</summary>
        public bool Click(string path)
        {
            var index = 0;
            var bracket = path.LastIndexOf('[');
            if (bracket > 0 && path.EndsWith("]"))
            {
                index = int.Parse(path.Substring(bracket + 1, path.Length - bracket - 2));
                path = path.Substring(0, bracket);
            }
            var matches = new List<GameObject>();
            foreach (var root in EngineLoop.GetRoots())
                Collect(root.transform, string.Empty, path, matches);
            if (index >= matches.Count)
            {
                output.WriteLine("nothing to click at " + path + (matches.Count > 0 ? " [" + index + "] (" + matches.Count + " found)" : ""));
                return false;
            }
            var target = matches[index];
            var button = target.GetComponent<Button>();
            var pressed = button != null ? button.Press() : target.GetComponent<Toggle>().Press();
            if (!pressed) output.WriteLine(PathOf(target.transform) + " is not interactable");
            EngineLoop.Step();
            return pressed;
        }

        static void Collect(Transform t, string parentPath, string suffix, List<GameObject> matches)
        {
            if (!t.gameObject.activeSelf) return;
            var path = parentPath.Length == 0 ? t.name : parentPath + "/" + t.name;
            if ((path.Equals(suffix, StringComparison.OrdinalIgnoreCase) || path.EndsWith("/" + suffix, StringComparison.OrdinalIgnoreCase)) && (t.GetComponent<Button>() != null || t.GetComponent<Toggle>() != null))
                matches.Add(t.gameObject);
            for (var i = 0; i < t.childCount; i++)
                Collect(t.GetChild(i), path, suffix, matches);
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        public void PrintUi()
        {
            foreach (var root in EngineLoop.GetRoots())
                PrintUi(root.transform, string.Empty);
        }

        void PrintUi(Transform t, string parentPath)
        {
            if (!t.gameObject.activeSelf) return;
            var path = parentPath.Length == 0 ? t.name : parentPath + "/" + t.name;
            var line = new StringBuilder();
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled) line.Append(" text=\"").Append((text.text ?? string.Empty).Replace("\n", "\\n")).Append('"');
            var image = t.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null) line.Append(" sprite=").Append(image.sprite.name);
            if (image != null && image.enabled && image.fillAmount < 1f) line.Append(" fill=").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
            var spriteRenderer = t.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null && spriteRenderer.sprite != null) line.Append(" sprite=").Append(spriteRenderer.sprite.name);
            var button = t.GetComponent<Button>();
            if (button != null) line.Append(button.interactable ? " [button]" : " [button, disabled]");
            var toggle = t.GetComponent<Toggle>();
            if (toggle != null) line.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            if (line.Length > 0) output.WriteLine(path + line);
            for (var i = 0; i < t.childCount; i++)
                PrintUi(t.GetChild(i), path);
        }
    }
}
