/*
 * These tests open the More page and drive its toggles, help buttons, cache clearing and the
 * drag-and-drop tutorial. The tutorial's private step field is read, and in one test set, through
 * reflection, which lets a test jump to a screen or check which screen an event reports. Drops are
 * screen-space drags that end at the piece's place or a set distance from it. Tests that need
 * state to survive a restart give both runs the same data folder.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The More page's settings and the drag-and-drop tutorial.</summary>
    public class SettingsTutorialTests
    {
        const string More = "/Menu/Pages/More/";
        const string Dialog = "/Speakers/Fullscreen/Dialog/";

        static string Text(string path) => GameRun.Find<UnityEngine.UI.Text>(path).text;
        static TutorialManager Tutorial => GameRun.Find<TutorialManager>("/Tutorial");
        /// <summary>
        /// step is private, so it is read through GameRun.Field.
        /// </summary>
        static int Step => (int)GameRun.Field(Tutorial, "step");
        /// <summary>
        /// The menu counts as back only once its object exists and the event system takes input
        /// again.
        /// </summary>
        static bool InMenu => GameRun.Find("/Menu") != null && SceneTools.EventSystemActive;

        static void Click(GameRun run, string path, float wait = 0.3f)
        {
            run.Do("click " + path);
            // Each click is followed by a fixed wait, 0.3 seconds unless a longer one is given.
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
            // A fresh temporary folder is shared by both runs so the second one reads the first
            // one's settings.
            var data = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
            using var first = OpenMore(data);
            Assert.True(GameRun.Find(More + "HideCompleted/Switch/Off").activeSelf);
            // Each click flips one toggle from its default, which sends the on or off events
            // checked below.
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
            // The restored setting is also visible in AppData, not just on the toggle.
            Assert.True(AppData.HideCompleted);
        }

        [Fact]
        public void HelpButtonsOpenSupportShareRestoreTheUrlsAndTheTutorial()
        {
            using var run = OpenMore();
            var console = new StringWriter();
            var output = System.Console.Out;
            System.Console.SetOut(console);
            // Every click gets a second to act while the console is captured for the OpenURL
            // lines.
            try { foreach (var name in new[] { "Support", "Share", "Restore", "Terms", "Privacy" }) Click(run, More + name, 1); }
            finally { System.Console.SetOut(output); }
            Assert.True(GameRun.Shown("[device:support] conversation (teal)") > 0);
            Assert.Contains(Device.Shown, l => l.StartsWith("[device:share] Share: "));
            Assert.Contains("Event moreTab_action action=restore", run.Printed);
            Assert.True(GameRun.Shown("[device:alert] " + LocalizationManager.Instance.GetString(LocalizeKeys.restore_alert)) > 0);
            Assert.Contains("[OpenURL] https://studio.example/terms", console.ToString());
            Assert.Contains("[OpenURL] https://studio.example/privacy", console.ToString());

            // Offline, restore only alerts that there is no internet.
            Application.internetReachability = NetworkReachability.NotReachable;
            Click(run, More + "Restore");
            Assert.True(GameRun.Shown("[device:error alert] " + LocalizationManager.Instance.GetString(LocalizeKeys.no_internet)) > 0);
            // Still one restore action event, so the offline tap alerted without sending another.
            Assert.Single(Regex.Matches(run.Printed, "action=restore"));

            OpenTutorial(run);
            Assert.Equal(BuildScene.Tutorial, SceneTools.ActiveScene);
        }

        [Fact]
        public void ClearCacheIsInertUntilSwitchedOnThenDropsContentAndSavesAndRebuildsTheLists()
        {
            using var run = OpenMore();
            var files = new[] { AppPathsConfig.SavesPath + "free1", AppPathsConfig.DownloadsPath + "free1.asn" };
            foreach (var file in files) File.WriteAllText(file, "");
            // With ClearCashInMore off, the tap must leave the files in place and reset no
            // settings.
            Click(run, More + "ClearCache", 1);
            Assert.All(files, file => Assert.True(File.Exists(file)));
            Assert.DoesNotContain("moreTab_sounds", run.Printed);

            GameConfig.Instance.ClearCashInMore = true;
            try
            {
                var before = run.Printed.Length;
                // Clearing is complete once settings are reset and input is back, which may take
                // up to 15 seconds.
                run.Do("click " + More + "ClearCache", () => run.Printed.Contains("moreTab_completedPics_off") && SceneTools.EventSystemActive, 15);
                Assert.All(files, file => Assert.False(File.Exists(file)));
                // The images catalogue is downloaded again after the content is dropped.
                Assert.True(File.Exists(AppPathsConfig.DownloadsPath + AppPathsConfig.ImagesFile));
                Assert.Contains("--Date", run.Printed.Substring(before)); // the My Works list rebuilt
                Assert.DoesNotContain("Exception", run.Printed.Substring(before));
                // The settings are back at their defaults: sound and music on, completed pictures
                // shown.
                Assert.True(AudioManager.SoundEnabled && AudioManager.MusicEnabled && !AppData.HideCompleted);
            }
            finally { GameConfig.Instance.ClearCashInMore = false; }
        }

        static void Drop(GameRun run, string polygon, float x = 540, float y = 1020) =>
            run.Do($"drag /Tutorial/Canvas/{polygon} 540 300 {x} {y}");

        /// <summary>From the welcome dialog to the first part's finger hint.</summary>
        static void ContinueToTheHint(GameRun run) =>
            run.Do("click " + Dialog + "Continue", () => GameRun.Find("/Tutorial/Canvas/Finger").activeSelf, 20);

        [Fact]
        public void TheFirstTutorialRunsFromTheWelcomeToTheWinAndIsMarkedDone()
        {
            using var run = OpenMore();
            OpenTutorial(run);
            Assert.Equal("Welcome!", Text(Dialog + "Text"));
            Assert.Equal("Continue", Text(Dialog + "Continue/Text"));
            Assert.False(GameRun.Find("/Tutorial/Canvas/Stop").activeSelf);
            Assert.Contains("tutorial_screenWelcome_displayed placement=start", run.Printed);

            ContinueToTheHint(run);
            Assert.Equal(LocalizationManager.Instance.GetString(LocalizeKeys.tutorial_text3), Text("/Speakers/Top/Dialog/Text"));
            // In part 1 only Polygon2's fill is active, so that is the piece to place.
            Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => GameRun.Find($"/Tutorial/Canvas/Part1/Polygon{i}/Fill").activeSelf));

            Drop(run, "Part1/Polygon2");
            GameRun.Until(() => GameRun.Find("/Tutorial/Canvas/Part2").activeSelf && !GameRun.Find("/Tutorial/Canvas/Block").activeSelf);
            Assert.Equal(LocalizationManager.Instance.GetString(LocalizeKeys.tutorial_text4), Text("/Speakers/Top/Dialog/Text"));
            // After part 1, the first stage marker is 51 units square and the second is 96.
            Assert.Equal(new Vector2(51, 51), ((RectTransform)GameRun.Find("/Tutorial/Canvas/Stages/First").transform).sizeDelta);
            Assert.Equal(new Vector2(96, 96), ((RectTransform)GameRun.Find("/Tutorial/Canvas/Stages/Second").transform).sizeDelta);
            // Part 2 is solved by placing pieces 3 to 6, with half a second between drops.
            for (int i = 3; i <= 6; i++) { Drop(run, "Part2/Polygon" + i); GameRun.Wait(0.5f); }

            GameRun.Until(() => run.Printed.Contains("tutorial_completeScreen_displayed") && !GameRun.Find("/Tutorial/Canvas/Block").activeSelf);
            Assert.NotNull(GameRun.Find("/Windows/Container/Win(Clone)"));
            Assert.Equal(LocalizationManager.Instance.GetString(LocalizeKeys.tutorial_text5), Text(Dialog + "Text"));
            run.Do("click " + Dialog + "Continue", () => InMenu && SceneTools.ActiveScene == BuildScene.Menu);
            // Leaving the win screen must mark the tutorial as done and close the Win window.
            Assert.True(AppData.TutorialCompleted);
            Assert.Null(GameRun.Find("/Windows/Container/Win(Clone)"));
        }

        [Fact]
        public void APieceDroppedFarReturnsAndTheHintGoesOnDroppedNearItsPlaceItSets()
        {
            using var run = OpenMore();
            OpenTutorial(run);
            ContinueToTheHint(run);
            var fill = GameRun.Find("/Tutorial/Canvas/Part1/Polygon2/Fill").transform;
            var finger = GameRun.Find("/Tutorial/Canvas/Finger");

            Drop(run, "Part1/Polygon2", 570); // 0.3 world units right of its place
            GameRun.Until(() => GameRun.Shown("[device:sound] return") > 0);
            // The piece returns to local position (0, 0, 0.2) at scale 1, and the step stays at 4.
            Assert.Equal((new Vector3(0, 0, 0.2f), Vector3.one, 4), (fill.localPosition, fill.localScale, Step));
            GameRun.Until(() => !finger.activeSelf);
            // The finger hides and then shows again within 6 seconds while the piece is still
            // unplaced.
            GameRun.Until(() => finger.activeSelf, 6);

            Drop(run, "Part1/Polygon2", 550); // 0.1 world units right of it
            GameRun.Until(() => Step == 5);
            // A placed piece hides its fill renderer and moves the tutorial to step 5.
            Assert.False(fill.GetComponent<SpriteRenderer>().enabled);
            Assert.Contains("tutorial_play1Screen_action action=fitPuzzle1", run.Printed);
            GameRun.Wait(4);
            // Four seconds later the hint has not come back for the placed piece.
            Assert.False(finger.activeSelf);
        }

        [Fact]
        public void EachStepReportsItsScreenWhenTheAppLeavesOrTheTutorialStops()
        {
            using var run = OpenMore();
            OpenTutorial(run);
            var step = typeof(TutorialManager).GetField("step", BindingFlags.Instance | BindingFlags.NonPublic);
            string Last() => Regex.Matches(run.Printed, @"Event tutorial_\w+_action action=\w+").Last().Value;
            // Each step value maps to the screen its events report, for example step 9 to
            // play4Screen.
            foreach (var (at, screen) in new[] { (0, "screenWelcome"), (1, "play1Screen"), (9, "play4Screen"), (12, "completeScreen"), (13, "libraryScreen") })
            {
                step.SetValue(Tutorial, at);
                // Losing focus reports appInBackground for the current screen, and focus is
                // restored before the next step.
                run.Do("focus false");
                Assert.Equal($"Event tutorial_{screen}_action action=appInBackground", Last());
                run.Do("focus true");
            }
            step.SetValue(Tutorial, 9);
            // Stopping at step 9 must report close for play4Screen.
            Tutorial.StopTutorial();
            GameRun.Until(() => InMenu && SceneTools.ActiveScene == BuildScene.Menu);
            Assert.Equal("Event tutorial_play4Screen_action action=close", Last());
        }

        [Fact]
        public void ASecondRunStartsOnTheTopDialogAndStopReturnsToTheMenu()
        {
            using var run = OpenMore();
            // A completed tutorial makes this a second run, which opens on the top dialog with a
            // Stop button.
            AppData.TutorialCompleted = true;
            run.Do("click " + More + "HowToPlay", () => Tutorial != null && GameRun.Find<Animation>("/Speakers/Top/Dialog").IsPlaying("Dialog Top show"), 15);
            Assert.True(GameRun.Find("/Tutorial/Canvas/Stop").activeSelf);
            Assert.Equal(LocalizationManager.Instance.GetString(LocalizeKeys.tutorial_text2), Text("/Speakers/Top/Dialog/Text"));
            GameRun.Until(() => Step == 1); // the first piece has flown in by itself
            Assert.Contains("tutorial_screenWelcome_displayed placement=more", run.Printed);
            run.Do("click /Tutorial/Canvas/Stop", () => InMenu && SceneTools.ActiveScene == BuildScene.Menu);
            Assert.Contains("Event tutorial_play1Screen_action action=close", run.Printed);
            Assert.Null(Tutorial);
            run.Do("focus false");
            // After the stop, losing focus sends no further play1Screen event.
            Assert.Single(Regex.Matches(run.Printed, "tutorial_play1Screen_action"));
        }
    }
}
