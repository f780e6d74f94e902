// Shared helper of the game tests: starts the game the way the player does (scene Startup, a save
// folder of its own), with the process-wide state of an earlier test cleared first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameKit.Base;
using HeadlessPlayer;
using UnityEngine;

namespace Game.Tests.GameTests
{
    class GameBoot
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly PlayerSession Player;
        public readonly string SaveDir;

        public PlayerData Data { get { return Singleton<PlayerData>.Instance; } }
        public MainPanel Panel { get { return GameLogic.Instance<Main>().mainPanel; } }

        /// <summary>Starts the game; a new save folder unless one is given. Stand-in lines go to Output.</summary>
        public GameBoot(string saveDir = null, SystemLanguage language = SystemLanguage.English)
        {
            Input.simulatedTouches.Clear();
            EngineLoop.Reset();
            NativePopups.ResetForTests();
            // One process is one run of the game: the data tables are loaded once a run.
            ((Dictionary<string, Dictionary<int, ProtoFace>>)typeof(ExcelReader)
                .GetField("mDic", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            Application.platform = RuntimePlatform.Android;
            Application.systemLanguage = language;
            UnityEngine.Random.InitState(7);
            SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Console.SetOut(Output);
            Console.SetError(Output);
            Player = new PlayerSession(Output);
            Player.Start(SaveDir);
            Run("wait 1.5");
        }

        /// <summary>A first run that picks a faction and is in scene Main with MainPanel open.</summary>
        public static GameBoot NewGame(bool horde = true)
        {
            var game = new GameBoot();
            game.Run(horde ? "click Horde" : "click Alliance", "wait 0.5");
            return game;
        }

        public void Run(params string[] commands)
        {
            foreach (var command in commands) Player.Execute(command);
        }

        public void Tap(int times)
        {
            for (var i = 0; i < times; i++) Player.Execute("tap 960 540");
        }

        /// <summary>The text of the `ui` command.</summary>
        public string Screen()
        {
            var mark = Output.GetStringBuilder().Length;
            Player.PrintUi();
            return Output.GetStringBuilder().ToString(mark, Output.GetStringBuilder().Length - mark);
        }

        public string Printed { get { return Output.ToString(); } }

        public static int Count(string text, string part)
        {
            return System.Text.RegularExpressions.Regex.Matches(text, System.Text.RegularExpressions.Regex.Escape(part)).Count;
        }
    }
}
