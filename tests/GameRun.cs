using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the game as the host starts it: a fresh stand-in world, its own data folder,
    /// the game's statics put back, and (online) the content server replacement on a free port.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public static readonly string Content = Path.Combine(AppContext.BaseDirectory, "content");
        public readonly string Data;
        /// <summary>The content the run serves: a copy in its data folder when the run was given content to edit.</summary>
        public readonly string Root;
        readonly ContentServer.Server m_server;
        public string Printed => m_log.ToString();
        readonly System.Text.StringBuilder m_log = new System.Text.StringBuilder();

        public GameRun(bool online = true, string data = null, string scene = "Splash", string root = null, Action<string> content = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Data);
            Root = root ?? Content;
            if (content != null) content(Root = Copy(Content, Path.Combine(Data, "content")));
            Environment.SetEnvironmentVariable("STANDIN_DATA", Data);
            if (online)
            {
                m_server = new ContentServer.Server();
                var port = m_server.Start(0, Root);
                Environment.SetEnvironmentVariable("STANDIN_HOSTS", $"api.studio.example=127.0.0.1:{port},tracker.example=127.0.0.1:{port}");
            }
            else Environment.SetEnvironmentVariable("STANDIN_HOSTS", null);
            Player.Reset();
            ResetGameStatics();
            Application.logMessageReceived += (text, trace, type) => { lock (m_log) m_log.AppendLine(text); };
            Program.Setup();
            SceneManager.LoadScene(scene);
            if (scene == "Splash") Until(() => Find("/Menu") != null && MainManagerStarted, 30);
            else Player.Frame();
        }

        public static bool MainManagerStarted => (bool)Field(MainManager.Instance, "m_IsInited");

        /// <summary>The game's statics as they stand before any run (their initializers run on first read).</summary>
        static readonly (FieldInfo field, object value)[] s_statics = typeof(MainManager).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral).Select(f => (f, f.GetValue(null))).ToArray();

        /// <summary>Every static of the game's own assembly back to its initial value; a read-only one
        /// holding a collection is emptied, one holding a game object gets a new object's fields.</summary>
        static void ResetGameStatics()
        {
            foreach (var (f, value) in s_statics)
            {
                if (!f.IsInitOnly) f.SetValue(null, value);
                else if (value is System.Collections.IDictionary d) d.Clear();
                else if (value != null && value.GetType().Assembly == f.DeclaringType.Assembly)
                {
                    var fresh = Activator.CreateInstance(value.GetType(), true);
                    foreach (var i in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        i.SetValue(value, i.GetValue(fresh));
                }
            }
        }

        public string Do(string command) => Commands.Run(command);

        /// <summary>Runs the command, then frames until the condition holds.</summary>
        public void Do(string command, Func<bool> until, float seconds = 10)
        {
            Do(command);
            Until(until, seconds);
        }

        public static void Until(Func<bool> condition, float seconds = 10) =>
            Assert.True(Player.RunUntil(condition, seconds), "timed out");

        public static void Wait(float seconds) => Player.RunFor(seconds);

        public static GameObject Find(string path) => Commands.Find(path);

        public static T Find<T>(string path) where T : Component => Commands.Find(path)?.GetComponent<T>();

        /// <summary>How many of the lines the device showed hold the text.</summary>
        public static int Shown(string text) { lock (Device.Shown) return Device.Shown.Count(s => s.Contains(text)); }

        /// <summary>Copies every file under from into the folder to; returns it.</summary>
        public static string Copy(string from, string to)
        {
            foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var file = Path.Combine(to, Path.GetRelativePath(from, f));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.Copy(f, file);
            }
            return to;
        }

        public static object Field(object target, string name) => SceneKit.Get(target, name);

        public void Dispose()
        {
            Player.Reset();
            m_server?.Stop();
            Environment.SetEnvironmentVariable("STANDIN_HOSTS", null);
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
