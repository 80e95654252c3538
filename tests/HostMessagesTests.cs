/*
 * Sends host-side input and messages into a running game and checks the reactions. The inputs
 * covered are focus changes, URL opens, native messages, the back key, the in-game bug reporter
 * (against the file-backed tracker and a local HTTP server), editor menu items and layout helpers.
 * Each test starts its own GameRun. Some runs use an empty content callback, run offline or start
 * from a given scene. Results are read from printed log lines, files under run.Root or run.Data,
 * PlayerPrefs and scene objects. The current directory is process-wide, so EditorMenuItems
 * restores it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Host;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HostMessagesTests
    {
        const string Tiles = "/Menu/Pages/Library/New/Viewport/Content/Pair(Clone)";

        /// <summary>
        /// Opens free2 from the second pair and waits up to 15 until the game root exists, the
        /// event system is active and no scene is loading.
        /// </summary>
        static void OpenGame(GameRun run) =>
            run.Do($"click {Tiles}[1]/Left", () => GameRun.Find("/Game") != null && SceneTools.EventSystemActive && !SceneTools.SceneNowLoading, 15);

        [Fact]
        public void FocusAwayOverTenSecondsFetchesImagesAgain()
        {
            using var run = new GameRun(content: _ => { });
            // Raises the served images version to 2 while the app still knows version 1.
            File.WriteAllText(Path.Combine(run.Root, "versions"), "{\"versions\": {\"images\": 2, \"localization\": 1}}");
            run.Do("focus false");
            run.Do("focus true");
            GameRun.Wait(1);
            // A focus loss shorter than ten seconds must not refetch, so the version stays 1.
            Assert.Equal(1, AppData.VersionImages);
            run.Do("focus false");
            // Backdating the private hide time by 11 seconds makes the next focus gain count as
            // more than ten seconds away.
            SceneKit.Set(MainManager.Instance, "m_hidetime", DateTime.Now.AddSeconds(-11));
            run.Do("focus true", () => AppData.VersionImages == 2 && SceneTools.EventSystemActive);
        }

        [Fact]
        public void NativeMessagesAreHandledAfterStartUp()
        {
            using var run = new GameRun(online: false, scene: "Initializing");
            // The URL is sent while the Initializing scene is still starting up.
            run.Do("url byIcon");
            GameRun.Until(() => run.Printed.Contains("source=icon"), 20);
            var printed = run.Printed;
            // The open-URL log must come after the main manager's start log, so the message was
            // held until start-up finished.
            Assert.True(printed.IndexOf("End Main manager starting") < printed.IndexOf("OnOpenWithUrl = byIcon"));
            run.Do("url byLocal", () => run.Printed.Contains("source=local_push"));
            // An empty URL counts as a push: the push_opened event and source=push are printed.
            run.Do("url", () => run.Printed.Contains("Event push_opened"));
            GameRun.Until(() => run.Printed.Contains("source=push"));
            // Messages name a scene object, a method and an argument.
            run.Do("message /MainManager OnLowMemoryMessage low");
            run.Do("message /AndroidLogger Log hello");
            Assert.Contains("OnLowMemoryMessageReceived: low", run.Printed);
            Assert.Contains("Android: hello", run.Printed);
        }

        [Fact]
        public void BackKeyClosesTheTopWindowOrRunsTheSceneHandler()
        {
            using var run = new GameRun();
            var container = GameRun.Find("/Windows/Container").transform;
            run.Do("message /Windows SetEscapeWindow Details");
            SceneTools.DisableEventSystem();
            // With the event system off, escape must do nothing: after 0.2 s there is still no
            // window.
            run.Do("key escape", () => !HostInput.Pending);
            GameRun.Wait(0.2f);
            Assert.Equal(0, container.childCount);
            SceneTools.EnableEventSystem();
            // With nothing open, escape runs the scene handler, which opens the Details window set
            // above. The next escape closes it.
            run.Do("key escape", () => container.childCount == 1);
            run.Do("key escape", () => container.childCount == 0);
        }

        [Fact]
        public void BugReporterPostsIssueAttachmentAndNote()
        {
            using var run = new GameRun(content: _ => { });
            OpenGame(run);
            var reporter = GameRun.Find("/Game/Top/Jira").GetComponent<SendJiraImage>();
            // A 1-second hold is too short to make the reporter wait for a comment; the 1.6-second
            // hold below is long enough.
            run.Do("hold /Game/Top/Jira/Icon 1", () => !HostInput.Pending);
            Assert.False((bool)GameRun.Field(reporter, "m_waitingComment"));
            run.Do("hold /Game/Top/Jira/Icon 1.6", () => !HostInput.Pending);
            // The quote and backslash check that the note survives JSON escaping into the
            // tracker's comment file.
            HostInput.Gui("Send", "a\"b\\c");
            GameRun.Until(() => GameRun.Shown("Issue created success") > 0);
            // The issue's files land under run.Root/tracker/BUG-1.
            var issue = Path.Combine(run.Root, "tracker", "BUG-1");
            Assert.Contains("ImageId: free2", File.ReadAllText(Path.Combine(issue, "issue.json")));
            Assert.True(new FileInfo(Path.Combine(issue, "contentBug_free2.jpg")).Length > 0);
            var comment = JsonDocument.Parse(File.ReadAllText(Path.Combine(issue, "comment-1.json"))).RootElement;
            Assert.Equal("a\"b\\c", comment.GetProperty("body").GetProperty("content")[0].GetProperty("content")[0].GetProperty("text").GetString());
        }

        [Fact]
        public void BugReporterShowsTheTrackersErrorAnswers()
        {
            using var run = new GameRun();
            OpenGame(run);
            var listener = new HttpListener();
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // for the HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            int code = 0;
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var c = await listener.GetContextAsync();
                    var create = c.Request.Url.AbsolutePath.EndsWith("/issue");
                    // The code variable is shared with the test loop. For 404 and 413 the issue
                    // creation gets 201, so the failure comes from a later request. For 401 and
                    // 403 the creation itself fails.
                    c.Response.StatusCode = create && code > 403 ? 201 : code;
                    var body = System.Text.Encoding.UTF8.GetBytes("{\"key\":\"BUG-9\"}");
                    c.Response.OutputStream.Write(body);
                    c.Response.Close();
                }
            });
            // Points the tracker host at the local listener.
            Environment.SetEnvironmentVariable("STANDIN_HOSTS", $"tracker.example=127.0.0.1:{port}");
            try
            {
                // Each status must bring up a dialog containing its own text.
                foreach (var (status, dialog) in new[] { (401, "authentication credentials"), (403, "not permitted"), (404, "issue is not found"), (413, "maximum attachment size") })
                {
                    code = status;
                    run.Do("hold /Game/Top/Jira/Icon 1.6", () => !HostInput.Pending);
                    run.Do("gui Send x");
                    GameRun.Until(() => GameRun.Shown(dialog) > 0);
                }
            }
            finally { listener.Close(); }
        }

        [Fact]
        public void EditorMenuItems()
        {
            var cwd = Directory.GetCurrentDirectory();
            using (var run = new GameRun())
            {
                var work = Path.Combine(run.Data, "work");
                Directory.CreateDirectory(Path.Combine(work, "Assets", "Editor"));
                // The token lines are separated by spaces or tabs. A blank line is skipped, and
                // the buy line with "-" leaves no output.
                File.WriteAllText(Path.Combine(work, "Assets", "Editor", "ad_tokens.txt"), "level_up abc abcRel\n\nbuy k2 -\nshare\txyz \txyzRel\n");
                // The menu item works on Assets/Editor relative to the current directory, hence
                // the switch into work and the restore in finally.
                Directory.SetCurrentDirectory(work);
                // A successful menu command returns an empty string.
                try { Assert.Equal("", run.Do("menu /SceneTools generate tokens")); }
                finally { Directory.SetCurrentDirectory(cwd); }
                // The keys count non-blank lines: level_up is the first (e1), buy the second
                // (dropped) and share the third (e3).
                Assert.Equal("eventName;key;adjustToken;adjustTokenRel\nlevel_up;e1;abc;abcRel\nshare;e3;xyz;xyzRel",
                    File.ReadAllText(Path.Combine(work, "Assets", "Editor", "ad_tokens_out.txt")));

                var pair = (RectTransform)GameRun.Find(Tiles).transform;
                pair.localScale = Vector3.one * 3;
                run.Do($"menu {Tiles} Apply");
                // Apply must reset the tile's scale to the parent width over the tile width, to 3
                // decimals.
                Assert.Equal(((RectTransform)pair.parent).rect.width / pair.rect.width, pair.localScale.x, 3);

                OpenGame(run);
                run.Do("menu /GameManager SAVE", () => MainManager.Instance.SavedWorksList.SaveOfImageId("free2") != null);
                // The capture must produce a RawImage with a texture of non-zero width under the
                // game root.
                run.Do("menu /Runtime Image Saver Create Current Capture");
                Assert.True(GameRun.Find<RawImage>("/Game/Runtime Image(Clone)").texture.width > 0);

                Assert.True(PlayerPrefs.HasKey("SessionId"));
                run.Do("menu /SceneTools Clear PlayerPrefs");
                Assert.False(PlayerPrefs.HasKey("SessionId"));
            }
            using (var run = new GameRun(online: false, scene: "TestIAP"))
            {
                GameRun.Until(() => run.Printed.Contains("RegionInfo there"));
                run.Do("menu /TestIAP aaa");
                // Splitting on the text yields one more piece than there are matches, so 2 means
                // the menu item printed RegionInfo once more.
                Assert.Equal(2, run.Printed.Split("RegionInfo there").Length - 1);

                PlayerPrefs.SetInt("SomeKey", 1);
                // Loads Splash directly; one Player.Frame brings its objects in before the menu
                // item on SplashCanvas is called.
                SceneManager.LoadScene("Splash");
                Player.Frame();
                run.Do("menu /SplashCanvas Clear PlayerPrefs");
                Assert.False(PlayerPrefs.HasKey("SomeKey"));
            }
        }

        [Fact]
        public void LayoutHelpersInTheirScenes()
        {
            using var run = new GameRun(scene: "Initializing");
            Assert.False(GameRun.Find("/Canvas/CheatButton").activeSelf);
            GameRun.Until(() => GameRun.Find("/Menu") != null && GameRun.MainManagerStarted, 20);

            var waiter = GameRun.Find($"{Tiles}[1]/Left/Waiter");
            waiter.SetActive(true);
            var image = waiter.GetComponent<Image>();
            var origins = new System.Collections.Generic.HashSet<int>();
            // HashSet.Add is false for a value already seen, so the wait ends only after the
            // Waiter's fillOrigin has taken two distinct values within 2 s.
            GameRun.Until(() => origins.Add(image.fillOrigin) && origins.Count == 2, 2);
            waiter.SetActive(false);

            // Only entries shown after this count are searched, so an earlier click sound cannot
            // satisfy the wait.
            var n = Device.Shown.Count;
            run.Do($"click {Tiles}[0]/Left", () => Device.Shown.Skip(n).Contains("[device:sound] click"));

            run.Do("click /Menu/Tabs/More", () => GameRun.Find("/Menu/Pages/More").activeInHierarchy);
            GameRun.Wait(0.1f);
            var more = GameRun.Find<MaxLimitWidthRectTransform>("/Menu/Pages/More");
            // While the limit is wide enough, the More page keeps scale 1.
            Assert.Equal(1, more.transform.localScale.x);
            more.limitTransform.sizeDelta = new Vector2(540, 1920);
            GameRun.Wait(0.1f);
            // Narrowing the limit to 540 must scale the page to 540 over its own width; for
            // example, a width of 1080 gives 0.5.
            Assert.Equal(540 / ((RectTransform)more.transform).sizeDelta.x, more.transform.localScale.x, 3);
        }
    }
}
