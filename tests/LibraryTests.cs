/*
 * These tests drive the whole game through GameRun, which starts a run on a content root and a
 * data folder, and then read the resulting scene tree by path. The helpers at the bottom wait for
 * the UI to settle and collect the ModelUI tiles under a list's content. They map each tile to the
 * image ID of its WorkData, so most assertions compare lists of picture keys. Async game calls are
 * awaited by pumping GameRun.Until until the task completes. Static game state such as AppData is
 * shared across the runs a test creates, and a test that changes the current UI culture puts it
 * back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Start-up, the library, content and localization, and the save and sample rules.</summary>
    public class LibraryTests
    {
        [Fact]
        public void StartsOnlineThenOfflineOnTheSavedCatalogueOrOnTheEmbeddedPicture()
        {
            using (var first = new GameRun())
            {
                Assert.Null(GameRun.Find("/LoadingSplash"));
                // The first online run starts session 1 with images and localization both at
                // version 1.
                Assert.Equal((1, 1, 1), (AppData.SessionId, AppData.VersionImages, AppData.VersionLocalization));
                Assert.Contains("free1", Keys("Library/New"));
                // Reusing the first run's data folder offline bumps the session to 2 and keeps
                // free1 from the saved catalogue.
                using var again = new GameRun(online: false, data: first.Data);
                Assert.Equal(2, AppData.SessionId);
                Assert.Contains("free1", Keys("Library/New"));
            }
            // With neither a server nor saved data, only the embedded picture is left to list.
            using var fresh = new GameRun(online: false);
            Assert.Equal(new[] { "embedded_tutorial" }, Keys("Library/New"));
        }

        [Fact]
        public void TabsSwitchPagesTilesShowBadgesAndHideCompletedLeavesTheLibrary()
        {
            var device = CultureInfo.CurrentUICulture;
            // The culture is switched only around construction, so the German label shows that the
            // language is chosen at start-up.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            using var run = new GameRun();
            CultureInfo.CurrentUICulture = device;
            Assert.Equal("Neu", GameRun.Find<UnityEngine.UI.Text>("/Menu/Pages/Library/Tabs/New/Label").text);
            Assert.True(Shows(Tile("Library/New", "premium1"), "Premium"));
            Assert.True(Shows(Tile("Library/New", "embedded_tutorial"), "Completed"));
            Assert.False(Shows(Tile("Library/New", "free1"), "Premium") || Shows(Tile("Library/New", "free1"), "Completed"));
            // free1 is saved as completed here; the last step relies on it being hidden.
            Await(MainManager.Instance.SavedWorksList.Save(new WorkData("free1", true)));
            run.Do("click /Menu/Pages/Library/Tabs/Popular");
            Assert.Contains("free1", Keys("Library/Popular"));
            Assert.False(GameRun.Find("/Menu/Pages/Library/New").activeSelf);
            run.Do("click /Menu/Tabs/MyWorks");
            // The page switch is not immediate, so the check waits briefly before reading which
            // page is active.
            GameRun.Wait(0.2f);
            Assert.Equal((false, true), (GameRun.Find("/Menu/Pages/Library").activeSelf, GameRun.Find("/Menu/Pages/MyWorks").activeSelf));
            run.Do("click /Menu/Tabs/More");
            run.Do("click /Menu/Pages/More/HideCompleted");
            run.Do("click /Menu/Tabs/Library");
            // After Hide Completed is switched on, free1 is gone from Popular and the remaining
            // keys keep this order.
            Assert.Equal(new[] { "embedded_tutorial", "premium1", "free2" }, Keys("Library/Popular"));
        }

        [Fact]
        public void RowsAreReusedWhileScrollingAndTappingTheTabAgainScrollsToTheTop()
        {
            // The catalogue gets 30 published pictures that share one preview and numbers file;
            // for example, i = 5 writes key "p05" with date 6.
            using var run = new GameRun(content: r => File.WriteAllText(r + "/images", "{\"images\": {" + string.Join(",", Enumerable.Range(0, 30).Select(i =>
                $"\"p{i:00}\": {{\"key\": \"p{i:00}\", \"date\": {i + 1}, \"publish\": true, \"preview\": \"pictures/free1.asi\", \"numbersfile\": \"pictures/free1.asn\"}}")) + "}}"));
            run.Do("click /Menu/Pages/Library/Tabs/Popular");
            // Only 10 rows exist for 30 entries, and p00 starts out of view.
            Assert.Equal(10, GameRun.Find("/Menu/Pages/Library/Popular/Viewport/Content").transform.childCount);
            Assert.DoesNotContain("p00", Keys("Library/Popular"));
            // The drag is repeated at most 10 times, so a list that never reaches p00 fails the
            // next assertion instead of looping forever.
            for (var i = 0; i < 10 && !Keys("Library/Popular").Contains("p00"); i++)
                run.Do("drag /Menu/Pages/Library/Popular 0 -800 0 800");
            // Still 10 children once p00 shows, so rows were recycled rather than created.
            Assert.Equal((10, true, false), (GameRun.Find("/Menu/Pages/Library/Popular/Viewport/Content").transform.childCount,
                Keys("Library/Popular").Contains("p00"), Keys("Library/Popular").Contains("p29")));
            // Tapping the already selected Library tab again must bring the list back to the top,
            // where p29 shows and p00 does not.
            run.Do("click /Menu/Tabs/Library");
            Assert.Equal((false, true), (Keys("Library/Popular").Contains("p00"), Keys("Library/Popular").Contains("p29")));
        }

        [Fact]
        public void ContentComesFromTheServersListHostOnceAndVersionsDecideWhetherItIsFetchedAgain()
        {
            using var first = new GameRun(content: r =>
            {
                // The servers list points at a mirror host, and the catalogue moves there; the
                // root's own localization is made unreadable and the good copy is kept as
                // "mended".
                File.WriteAllText(r + "/servers", "{\"data\": [\"https://tracker.example/mirror/\"]}");
                Directory.CreateDirectory(r + "/mirror");
                File.Move(r + "/images", r + "/mirror/images");
                File.Move(r + "/localization", r + "/mended");
                File.WriteAllText(r + "/localization", "not JSON");
            });
            var root = first.Root;
            // Written after the first run has started, so only a later run can show this changed
            // heading.
            File.WriteAllText(root + "/localization", File.ReadAllText(root + "/mended").Replace("Go Premium", "Served heading"));
            // These lookups in the first run fetch the catalogue, numbers and asset files that the
            // second run must find without the pictures folder.
            Assert.NotNull(DataManager.Instance.GetImageInfo("free1"));
            Assert.NotNull(Await(DataManager.Instance.GetNumberModel("free1", "pictures/free1.asn")));
            Assert.NotNull(Await(DataManager.Instance.GetAssetImage("free1", "pictures/free1.android.asc")));
            // The free access granted here is checked in the second run as AccessStatus.Free.
            DataManager.Instance.SetAccessFree("premium1");
            Directory.Delete(root + "/pictures", true);
            // free3 is added to the served catalogue without changing any version.
            File.WriteAllText(root + "/mirror/images", File.ReadAllText(root + "/mirror/images").Replace("\"draft1\": {",
                "\"free3\": {\"key\": \"free3\", \"date\": 1764900000, \"publish\": true, \"numbersfile\": \"pictures/free1.asn\"}, \"draft1\": {"));

            using var second = new GameRun(root: root, data: first.Data);
            // Unchanged versions mean the catalogue is not fetched again, so free3 is unknown even
            // though the host now serves it.
            Assert.Null(DataManager.Instance.GetImageInfo("free3"));
            Assert.NotNull(GameRun.Field(Tile("Library/New", "free1"), "rawImage") is UnityEngine.UI.RawImage image ? image.texture : null);
            Assert.NotNull(Await(DataManager.Instance.GetNumberModel("free1", "pictures/free1.asn")));
            Assert.NotNull(Await(DataManager.Instance.GetAssetImage("free1", "pictures/free1.android.asc")));
            // The embedded tutorial's numbers load even for the numbers file name "none".
            Assert.NotNull(Await(DataManager.Instance.GetNumberModel("embedded_tutorial", "none")));
            Assert.Equal(AccessStatus.Free, DataManager.Instance.GetImageInfo("premium1").AccessStatus);
            Assert.Equal("Served heading", LocalizationManager.Instance.GetString(LocalizeKeys.premium_heading));

            // The versions file starts with a byte order mark, and images goes up to 2, which
            // forces a new fetch.
            File.WriteAllText(root + "/versions", "\uFEFF{\"versions\": {\"images\": 2, \"localization\": 1}}");
            // With the servers list gone, the third run still gets free3 from the mirror, so the
            // host found once is kept.
            File.Delete(root + "/servers");
            using var third = new GameRun(root: root, data: first.Data);
            Assert.NotNull(DataManager.Instance.GetImageInfo("free3"));
        }

        [Fact]
        public void APictureWhoseFilesCantBeHadGivesInputBack()
        {
            using var run = new GameRun(content: r =>
            {
                // free1 loses its asset file, and free2's asset file lists no assets, which is a
                // second way to fail.
                File.Delete(r + "/pictures/free1.android.asc");
                File.WriteAllText(r + "/pictures/free2.android.asc", "{\"assets\": {}}");
            });
            StandIn.HostInput.Click(Tile("Library/New", "free1").gameObject);
            GameRun.Until(() => run.Printed.Contains("Fail to load"));
            StandIn.HostInput.Click(Tile("Library/New", "free1").gameObject);
            // Two occurrences split the output into 3 pieces, so a second tap on free1 was
            // accepted after the first failure.
            GameRun.Until(() => run.Printed.Split("Fail to load").Length == 3);
            StandIn.HostInput.Click(Tile("Library/New", "free2").gameObject);
            GameRun.Until(() => run.Printed.Split("Fail to load").Length == 4);
            // The tab still answers after three failures, so input was handed back each time.
            run.Do("click /Menu/Tabs/More", () => GameRun.Find("/Menu/Pages/More").activeInHierarchy);
        }

        [Fact]
        public void TwoWorksOfOnePictureEachFreeTheirOwnPreview()
        {
            using var run = new GameRun();
            var works = new[] { new WorkData("free1"), new WorkData("free1") };
            foreach (var work in works) work.ImageInfo = DataManager.Instance.GetImageInfo("free1");
            var previews = works.Select(work => Await(work.LoadTextureAsync())).ToArray();
            foreach (var work in works) work.UnloadTexture();
            GameRun.Wait(0.1f);
            // The previews are compared with == rather than Assert.Null because Unity's overloaded
            // == is true for destroyed objects, so each work must have released its own texture.
            Assert.All(previews, preview => Assert.True(preview == null));
        }

        [Theory]
        [InlineData("de-DE", "premium_heading", "Los")]
        [InlineData("de-DE", "library_tab_new", "New")]
        [InlineData("fr-FR", "most_popular", "Most popular")]
        [InlineData("fr-FR", "week", "week")]
        [InlineData("ar-EG", "premium_heading", "cba")]
        public void TextsFallBackFromTheDeviceLocaleToTheDefaultThenBuiltInEnglishThenTheKey(string culture, string key, string text)
        {
            var device = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            try
            {
                // Locales are keyed by language code, so de-DE reads "de"; German's empty
                // library_tab_new falls back to the English "New".
                var lockit = new LockitInfo("{\"localization\": {\"en\": {\"premium_heading\": \"Go\", \"library_tab_new\": \"New\"}, " +
                    "\"de\": {\"premium_heading\": \"Los\", \"library_tab_new\": \"\"}, \"ar\": {\"premium_heading\": \"[[[abc]]]\"}}}");
                // For fr-FR neither key is in the data: most_popular falls back to built-in
                // English, while week comes back as the key itself.
                Assert.Equal(text, lockit[key]);
            }
            finally { CultureInfo.CurrentUICulture = device; }
        }

        [Fact]
        public void ASaveIsReadBackWithItsHistoryAndMyWorksKeepsItWhileCompletedAreHidden()
        {
            using var run = new GameRun();
            var work = new WorkData("free1", true);
            // Step 3 with Vector3.one must come back as History[3] == {1, 1, 1}.
            work.AddStep(3, Vector3.one);
            Await(MainManager.Instance.SavedWorksList.Save(work));
            // A new SavedWorksList reads the save back instead of using the one held in memory.
            var saves = new SavedWorksList();
            Await(saves.Init());
            Assert.True(saves.SaveOfImageId("free1").Completed);
            Assert.Equal(new[] { 1f, 1f, 1f }, saves.WorkOfImageId("free1").History[3]);
            // Hiding completed pictures must not remove a completed work from the My Works sample.
            AppData.HideCompleted = true;
            Assert.Contains("free1", Await(DataManager.Instance.SampleInfosAsync(ModelsScroll.Types.MyWorks)).images.Select(i => i.Key));
        }

        static T Await<T>(Task<T> task)
        {
            // Frames are pumped until the task finishes, so the game loop can complete it.
            GameRun.Until(() => task.IsCompleted);
            return task.Result;
        }

        static void Await(Task task) => GameRun.Until(() => task.IsCompleted);

        static ModelUI[] Tiles(string list)
        {
            // The half-second wait lets the list lay out and bind its tiles before they are read.
            GameRun.Wait(0.5f);
            return GameRun.Find("/Menu/Pages/" + list + "/Viewport/Content").GetComponentsInChildren<ModelUI>();
        }

        /// <summary>
        /// Work has no public getter here, so the compiler's backing field is read; a tile with no
        /// work yields a null key.
        /// </summary>
        static string[] Keys(string list) => Tiles(list).Select(t => ((WorkData)GameRun.Field(t, "<Work>k__BackingField"))?.ImageID).ToArray();

        /// <summary>
        /// An absent key makes IndexOf return -1, and the lookup then throws instead of returning a
        /// tile.
        /// </summary>
        static ModelUI Tile(string list, string key) => Tiles(list)[Array.IndexOf(Keys(list), key)];

        /// <summary>
        /// A badge counts as shown when its child object under the tile is active.
        /// </summary>
        static bool Shows(ModelUI tile, string badge) => tile.transform.Find(badge).gameObject.activeSelf;
    }
}
