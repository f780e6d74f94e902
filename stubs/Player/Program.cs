// The start program: runs the game headless and plays the commands typed on standard input
// (or read from a file given as argument). See README.md for the commands.
using System;
using System.IO;
using UnityEngine;

namespace HeadlessPlayer
{
    static class Program
    {
        static int Main(string[] args)
        {
            string saveDir = null;
            TextReader input = Console.In;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save" && i + 1 < args.Length) saveDir = args[++i];
                else input = File.OpenText(args[i]);
            }
            var session = new PlayerSession(Console.Out);
            session.Start(saveDir);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!session.Execute(line)) return 0;
            }
            if (!EngineLoop.hasQuit) session.Execute("quit");
            return 0;
        }
    }
}
