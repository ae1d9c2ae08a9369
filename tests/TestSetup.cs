using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs the game as the start does, on a fresh engine and data folder.</summary>
    public static class Game
    {
        /// <summary>A fresh engine with persistentDataPath at a new empty folder, for tests that drive the engine directly.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Application.persistentDataPath = NewDataFolder();
        }

        /// <summary>Runs the start with <paramref name="args"/> (as on the command line) on the input lines in a new data folder; returns the output.</summary>
        public static string Run(string args, params object[] lines) => RunIn(NewDataFolder(), args, lines);

        /// <summary>Runs the start with its data in <paramref name="data"/> (kept between runs, as saves and prefs are).
        /// A line may also be an Action, run between the frames where it stands.</summary>
        public static string RunIn(string data, string args, params object[] lines)
        {
            Engine.Reset();
            string[] all = new[] { "--data", data }.Concat(args.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
            return Capture(() => Example.Start.Run(all, new LineReader(lines)));
        }

        private sealed class LineReader : TextReader
        {
            private readonly Queue<object> Lines;

            public LineReader(object[] lines) => Lines = new Queue<object>(lines);

            public override string ReadLine()
            {
                while (Lines.Count > 0 && Lines.Peek() is Action action)
                {
                    Lines.Dequeue();
                    action();
                }

                return Lines.Count > 0 ? (string)Lines.Dequeue() : null;
            }
        }

        public static string NewDataFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Everything <paramref name="action"/> writes to standard output.</summary>
        public static string Capture(Action action)
        {
            TextWriter before = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(before);
            }

            return output.ToString();
        }
    }
}
