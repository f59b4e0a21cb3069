/*
 * Each Game points saved data at a fresh temporary folder, resets the engine, records every log
 * message in Log, starts the world and waits half a second, so tests begin on a settled first
 * screen. Tests then drive it through Do, whose return holds only what those command lines
 * printed. Restart quits and starts again over the same folder, and Dispose unhooks the log,
 * resets the engine and deletes the folder. Parallel tests are turned off for the assembly because
 * the engine and the environment variable are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh engine, empty saved data and the host's scenes; drives the game with the host's commands.</summary>
    public class Game : IDisposable
    {
        public readonly List<string> Log = new List<string>();
        readonly StringWriter output = new StringWriter();
        public readonly Commands Commands;
        readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public Game(bool example = false)
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
            Engine.Reset();
            // Plain log messages are stored as they are, other kinds get their type as a prefix,
            // so an exception reads "Exception: ..." and tests can search Log by prefix.
            Application.logMessageReceived = (text, stack, type) => Log.Add(type == LogType.Log ? text : type + ": " + text);
            Commands = new Commands(output);
            World.Start(example);
            Commands.Wait(0.5f);
        }

        /// <summary>Runs the command lines and returns what they printed.</summary>
        public string Do(params string[] lines)
        {
            // Cleared first so that output from earlier calls, including the start-up wait, is not
            // returned again.
            output.GetStringBuilder().Clear();
            foreach (var line in lines) Commands.Execute(line);
            return output.ToString();
        }

        public string Look() { return Do("look"); }

        /// <summary>Restarts the game as a new launch over the same saved data.</summary>
        public void Restart()
        {
            Commands.Quit();
            Engine.Reset();
            World.Start(false);
            Commands.Wait(0.5f);
        }

        public void Dispose()
        {
            Application.logMessageReceived = null;
            Engine.Reset();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }

    public class StartTests
    {
        [Fact]
        public void StartShowsTheParksList()
        {
            using (var game = new Game())
            {
                var look = game.Look();
                Assert.Contains("screen ParksListScreen", look);
                Assert.Contains("button ParkCard1 \"Green Hills\" clickable", look);
                Assert.Contains("text CoinsValue \"0\"", look);
                Assert.Contains("Sound: play menuMusic", game.Log);
                Assert.DoesNotContain(game.Log, l => l.StartsWith("Exception"));
            }
        }
    }
}
