// The host: does the engine's part on this machine. It builds the scenes and prefabs, loads the first scene, runs
// the frames and takes the player's typed commands from standard input.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var example = args.Length > 0 && args[0] == "example";
            World.Start(example);
            var commands = new Commands();
            commands.Wait(Commands.FrameTime);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!commands.Execute(line)) return;
            }
            commands.Quit();
        }
    }
}
