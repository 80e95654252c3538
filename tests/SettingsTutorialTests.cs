using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Issue 8: the More page's settings and the drag-and-drop tutorial.</summary>
    public class SettingsTutorialTests
    {
        const string More = "/Menu/Pages/More/";
        const string Dialog = "/Speakers/Fullscreen/Dialog/";

        static bool Shown(string line) { lock (Device.Shown) return Device.Shown.Contains(line); }
        static string Text(string path) => GameRun.Find<UnityEngine.UI.Text>(path).text;
        static TutorialManager Tutorial => GameRun.Find<TutorialManager>("/Tutorial");
        static int Step => (int)GameRun.Field(Tutorial, "step");
        static bool InMenu => GameRun.Find("/Menu") != null && SceneTools.EventSystemActive;

        static void Click(GameRun run, string path, float wait = 0.3f)
        {
            run.Do("click " + path);
            GameRun.Wait(wait);
        }

        static GameRun OpenMore(string data = null)
        {
            var run = new GameRun(data: data);
            run.Do("click /Menu/Tabs/More", () => GameRun.Find("/Menu/Pages/More").activeInHierarchy);
            return run;
        }

        static void OpenTutorial(GameRun run) =>
            run.Do("click " + More + "HowToPlay", () => Tutorial != null && (bool)GameRun.Field(Tutorial, "_activateTutorialEvents"), 15);

        [Fact]
        public void TogglesShowTheirSavedStateSendTheirEventsAndAreKeptOverARestart()
        {
            var data = Path.Combine(Path.GetTempPath(), "t8-" + System.Guid.NewGuid().ToString("N"));
            using var first = OpenMore(data);
            Assert.True(GameRun.Find(More + "HideCompleted/Switch/Off").activeSelf);
            foreach (var name in new[] { "HideCompleted", "Sound", "Music" }) Click(first, More + name);
            Assert.Contains("Event moreTab_completedPics_on", first.Printed);
            Assert.Contains("Event moreTab_sounds_off", first.Printed);
            Assert.Contains("Event moreTab_music_off", first.Printed);
            Assert.True(GameRun.Find(More + "HideCompleted/Switch/On").activeSelf);

            using var again = OpenMore(data);
            Assert.True(GameRun.Find<UnityEngine.UI.Toggle>(More + "HideCompleted").isOn);
            Assert.False(GameRun.Find<UnityEngine.UI.Toggle>(More + "Sound").isOn);
            Assert.False(GameRun.Find<UnityEngine.UI.Toggle>(More + "Music").isOn);
            Assert.True(GameRun.Find(More + "HideCompleted/Switch/On").activeSelf);
            Assert.True(AppData.HideCompleted);
        }

        [Fact]
        public void HelpButtonsOpenSupportShareRestoreTheUrlsAndTheTutorial()
        {
            using var run = OpenMore();
            var console = new StringWriter();
            var output = System.Console.Out;
            System.Console.SetOut(console);
            try { foreach (var name in new[] { "Support", "Share", "Restore", "Terms", "Privacy" }) Click(run, More + name, 1); }
            finally { System.Console.SetOut(output); }
            Assert.True(Shown("[device:support] conversation (teal)"));
            Assert.Contains(Device.Shown, l => l.StartsWith("[device:share] Share: "));
            Assert.Contains("Event moreTab_action action=restore", run.Printed);
            Assert.True(Shown("[device:alert] " + LocalizationManager.Instance.GetString(LocalizeKeys.restore_alert)));
            Assert.Contains("[OpenURL] https://studio.example/terms", console.ToString());
            Assert.Contains("[OpenURL] https://studio.example/privacy", console.ToString());

            // Offline, restore only alerts that there is no internet.
            Application.internetReachability = NetworkReachability.NotReachable;
            Click(run, More + "Restore");
            Assert.True(Shown("[device:error alert] " + LocalizationManager.Instance.GetString(LocalizeKeys.no_internet)));
            Assert.Single(Regex.Matches(run.Printed, "action=restore"));

            OpenTutorial(run);
            Assert.Equal(BuildScene.Tutorial, SceneTools.ActiveScene);
        }
    }
}
