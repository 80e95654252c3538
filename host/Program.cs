using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The start: registers the scenes, loads the first one and runs the player loop in real time,
    /// executing the commands typed on standard input between frames.
    /// </summary>
    public static class Program
    {
        /// <summary>The project's scenes and layers, as the build settings hold them.</summary>
        public static void Setup()
        {
            Player.AddScene(nameof(BuildScene.Initializing), (int)BuildScene.Initializing, InitializingScene.Build);
            Player.AddScene(nameof(BuildScene.Menu), (int)BuildScene.Menu, MenuScene.Build);
            Player.AddScene(nameof(BuildScene.Game), (int)BuildScene.Game, GameScene.Build);
            Player.AddScene(nameof(BuildScene.Tutorial), (int)BuildScene.Tutorial, TutorialScene.Build);
            Player.AddScene("Splash", 4, SplashScene.Build);
            Player.AddScene("TestIAP", 5, TestIAPScene.Build);
            foreach (var (index, name) in Layers) Player.DefineLayer(index, name);
        }

        /// <summary>Layer indices and names (the names GameConfig's Layers map to).</summary>
        public static readonly (int, string)[] Layers = { (0, "Default"), (1, "TransparentFX"), (2, "Ignore Raycast"), (4, "Water"), (5, "UI"), (8, "Meshes") };

        public static int Main(string[] args)
        {
            Setup();
            SceneManager.LoadScene(args.Length > 0 ? args[0] : "Splash");

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true };
            reader.Start();

            var clock = Stopwatch.StartNew();
            double next = 0;
            while (!Commands.QuitRequested)
            {
                Player.Frame();
                while (!Commands.QuitRequested && lines.TryTake(out var line))
                {
                    try
                    {
                        var output = Commands.Run(line);
                        if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(line + ": " + e.Message);
                    }
                }
                var fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                next = Math.Max(next + 1000.0 / fps, clock.Elapsed.TotalMilliseconds);
                var sleep = next - clock.Elapsed.TotalMilliseconds;
                if (sleep > 0) Thread.Sleep(TimeSpan.FromMilliseconds(sleep));
            }
            return 0;
        }
    }
}
