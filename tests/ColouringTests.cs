/*
 * Plays the colouring screen through GameRun commands. Each test opens the second free picture
 * from the library, taps regions and checks regions, swatches, camera zoom, saved works and the
 * Game Over window. A tap is given either as a screen x on the tap surface or as a region index
 * projected through the main camera. The helpers read game state from statics and from private
 * fields by name through Field, so renaming those fields in the game breaks these tests. One test
 * replaces the served picture with generated squares through GameRun's content callback. Every
 * test creates and disposes its own GameRun.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.Json;
using StandIn;
using UnityEngine;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    /// <summary>Open a picture from a library tile, colour it, resume it, leave it.</summary>
    public class ColouringTests
    {
        /// <summary>
        /// Pair(Clone)[n] is the n-th tile pair. ATileOpens… shows that [0]/Left opens the premium
        /// window, [0]/Right opens Game Over and [1]/Left (Free2) opens the picture free2.
        /// </summary>
        const string Tiles = "/Menu/Pages/Library/New/Viewport/Content/Pair(Clone)", Free2 = Tiles + "[1]/Left";
        const string Swatch = "/Game/Content/Bottom/Symbols/Pages/Page(Clone)/UISymbolItem(Clone)";

        static AssetImage Picture => GameManager.CurrentWorkData.AssetImageInstance;
        static LayerImageItem Region(int i) => Picture.GetImages()[i];
        /// <summary>
        /// Read by reflection from GameManager's private field. It is null until a picture is open,
        /// and Open waits on exactly that.
        /// </summary>
        static LayerSymbolItem Selected => (LayerSymbolItem)Field(GameManager.Instance, "m_currentSelectedSymbol");
        static GameObject Window(string name) => Find("/Windows/Container/" + name + "(Clone)");
        static WorkData Saved(string id) => MainManager.Instance.SavedWorksList.WorkOfImageId(id);
        /// <summary>
        /// True only once the game root is gone and the menu root exists, which is the condition
        /// for having fully left the picture.
        /// </summary>
        static bool InMenu() => Find("/Menu") != null && Find("/Game") == null;

        static void Open(GameRun run, string tile)
        {
            // The null-conditional compares null with false, which gives false, so a tile with no
            // Waiter child is never treated as ready.
            Until(() => Find(tile + "/Waiter")?.activeSelf == false);
            // Waits up to 20 for a GameManager and a selected symbol, so callers can read Selected
            // and Picture straight away.
            run.Do("click " + tile, () => GameManager.Instance != null && Selected != null, 20);
        }

        /// <summary>A tap on the tap surface at screen x (or over region -x-1 through the main camera).</summary>
        static void Tap(GameRun run, int x, float y = 1123)
        {
            // For x >= 0 the point is (x, y) on screen, with y defaulting to 1123. A negative x
            // picks region -x-1: -1 is region 0 and -3 is region 2. That region's world position
            // is projected through Camera.main, so the tap follows any zoom or pan.
            var p = x >= 0 ? new Vector3(x, y) : Camera.main.WorldToScreenPoint(Region(-x - 1).transform.position);
            // Invariant culture keeps the decimal point a dot in the command text on every machine
            // culture.
            run.Do(string.Format(CultureInfo.InvariantCulture, "click /Game/Tap Area {0} {1}", p.x, p.y), () => !HostInput.Pending);
        }

        [Fact]
        public void ATileOpensItsPictureThePremiumWindowOrGameOver()
        {
            using var run = new GameRun();
            run.Do($"click {Tiles}[0]/Left", () => Window("Premium Model") != null);
            run.Do("key escape", () => Window("Premium Model") == null);
            run.Do($"click {Tiles}[0]/Right", () => Window("Game Over") != null);
            run.Do("key escape", () => Window("Game Over") == null);
            // Neither locked tile may have opened the game; only then does the test open free2.
            Assert.Null(Find("/Game"));
            Open(run, Free2);
            Assert.Equal("free2", GameManager.CurrentWorkData.ImageID);
            // free2 is served with four regions and a numbers model.
            Assert.Equal(4, Picture.GetImages().Count);
            Assert.NotNull(Picture.NumberModelPtr);
        }

        [Fact]
        public void ColouringThePictureToTheEndOpensGameOverAndMyWorksListsIt()
        {
            using var run = new GameRun();
            Open(run, Free2);
            Assert.Equal(new Vector2(0, 3.125f), (Vector2)Picture.transform.position + Picture.Center);
            var start = Camera.main.orthographicSize;
            Assert.True(start < 20);
            // The xs 228, 852 and 436 hit regions 0, 3 and 1 (the reopening test shows 228 and 852
            // complete regions 0 and 3). This leaves region 2 for the final tap.
            foreach (var x in new[] { 228, 852, 436 }) Tap(run, x);
            var numbers = (Material)Field(Region(2), "m_numberMaterial");
            // Before any zoom the number material's _Transparency is 1. The pinch must bring it to
            // 0.
            Assert.Equal(1, numbers.GetFloat("_Transparency"));
            run.Do("pinch 5", () => !HostInput.Pending);
            // A pinch factor of 5 must cut the orthographic size below a quarter of its starting
            // value.
            Assert.True(Camera.main.orthographicSize < start / 4);
            Assert.Equal(0, numbers.GetFloat("_Transparency"));
            var at = Camera.main.transform.position;
            run.Do("pan 200 0", () => !HostInput.Pending);
            Assert.NotEqual(at, Camera.main.transform.position);
            run.Do("pinch 0.1", () => !HostInput.Pending);
            // Region 2 is tapped through the camera projection, so it is hit even after the pan
            // and the zoom-out.
            Tap(run, -3);
            // Waits up to 15 for the Game Over window's RawImage to get a texture.
            Until(() => Window("Game Over")?.GetComponentInChildren<UnityEngine.UI.RawImage>().texture != null, 15);
            Assert.NotEmpty(Find("/Game/Congratz").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Contains("Event picture_completed picture_id=free2", run.Printed);
            Assert.True(Saved("free2").Completed);
            run.Do("key escape", () => Window("Game Over") == null);
            run.Do("click /Game/Top/Back", InMenu, 15);
            run.Do("click /Menu/Tabs/MyWorks");
            // ModelUI's Work property is read through its backing field by name. The check passes
            // only for an active tile of free2 whose _completed marker is shown.
            Until(() => UnityEngine.Object.FindObjectsOfType<ModelUI>().Any(t => t.isActiveAndEnabled
                && ((WorkData)Field(t, "<Work>k__BackingField"))?.ImageID == "free2" && ((GameObject)Field(t, "_completed")).activeSelf));
        }

        [Fact]
        public void ATapFillsARegionOfTheSelectedColourAndTintsAnotherWrong()
        {
            using var run = new GameRun();
            Open(run, Free2);
            // The first colour, key 1, is selected when the picture opens.
            Assert.Equal("1", Selected.Key);
            // 436 hits region 1, which is not of key 1. It must stay shown and incomplete, with
            // only its vertex colours tinted.
            Tap(run, 436);
            Assert.True(Region(1).gameObject.activeSelf);
            Assert.False(Region(1).IsComplete);
            var colors = Region(1).GetComponent<MeshFilter>().sharedMesh.colors;
            Assert.NotEmpty(colors);
            // Casting through Vector4 to Vector3 drops alpha, so only RGB must match the selected
            // colour.
            Assert.All(colors, c => Assert.Equal((Vector3)(Vector4)Selected.Color, (Vector3)(Vector4)c));
            // A wrong tap adds nothing to History.
            Assert.Empty(GameManager.CurrentWorkData.History);
            Tap(run, 228);
            Until(() => !Region(0).gameObject.activeSelf);
            Assert.True(Region(0).IsComplete);
            // A correct tap hides the region and records its index as the only History key.
            Assert.Equal(new[] { 0 }, GameManager.CurrentWorkData.History.Keys);
        }

        [Fact]
        public void ASwatchShowsItsColoursProgressAndAFinishedColourHandsTheSelectionOn()
        {
            using var run = new GameRun();
            Open(run, Free2);
            // The selected swatch is drawn at scale 1.2; the others are at 1.
            Assert.Equal(1.2f, Find(Swatch + "[0]").transform.localScale.x);
            Tap(run, 228);
            // After one tap, key 1 still has regions left, so its Done mark stays off and the
            // selection stays.
            Assert.False(Find(Swatch + "[0]/Done").activeSelf);
            Assert.Equal("1", Selected.Key);
            run.Do($"click {Swatch}[2]", () => Selected.Key == "3");
            Assert.Equal(1f, Find(Swatch + "[0]").transform.localScale.x);
            Assert.Equal(1.2f, Find(Swatch + "[2]").transform.localScale.x);
            Tap(run, 644);
            // 644 completes key 3. Its swatch gets Done and the selection, with its 1.2 scale,
            // returns to key 1.
            Assert.True(Find(Swatch + "[2]/Done").activeSelf);
            Assert.Equal("1", Selected.Key);
            Assert.Equal(1.2f, Find(Swatch + "[0]").transform.localScale.x);
        }

        [Fact]
        public void TwelveColoursTakeTwoPagesWithDotsAndEveryTenthTapSaves()
        {
            // Twelve squares, each of its own key, are served instead of the stock free2.
            using var run = new GameRun(content: root => Squares(root, 12));
            Open(run, Free2);
            Assert.Equal(2, Find("/Game/Content/Bottom/Symbols/Pages").transform.childCount);
            Assert.Equal(2, Find("/Game/Content/Bottom/Points").transform.childCount);
            var page = (RectTransform)Find("/Game/Content/Bottom/Symbols/Pages").transform.GetChild(0);
            // The page height must equal two rows of square cells, 2 × width / m_rowColorsCount,
            // to 3 decimals. For example, a width of 600 with 6 per row gives 200.
            Assert.Equal(2 * page.sizeDelta.x / (int)Field(Find<UISymbolsPanel>("/Game/Content/Bottom/Symbols"), "m_rowColorsCount"), page.sizeDelta.y, 3);
            var at = Camera.main.transform.position;
            // A leftward drag of 200 on the swatch panel must scroll the pages (anchored x below
            // 0) without moving the camera. The tuple checks both at once.
            run.Do("drag /Game/Content/Bottom/Symbols 900 300 700 300", () => !HostInput.Pending);
            Assert.Equal((true, at), (((RectTransform)Find("/Game/Content/Bottom/Symbols/Pages").transform).anchoredPosition.x < 0, Camera.main.transform.position));
            Tap(run, -1);
            // The first correct tap saves at once, and the picture file free2.asi1 then appears
            // under run.Data.
            Until(() => Saved("free2")?.History.Count == 1);
            Assert.NotEmpty(Directory.GetFiles(run.Data, "free2.asi1", SearchOption.AllDirectories));
            for (var i = 2; i <= 10; i++) Tap(run, -i);
            Wait(1);
            // Nine more taps within a second must still leave a single saved History entry.
            Assert.Single(Saved("free2").History);
            Tap(run, -11);
            // The eleventh tap triggers the next save, with all eleven entries.
            Until(() => Saved("free2").History.Count == 11);
        }

        [Fact]
        public void ReopeningAStartedPictureReplaysItsHistory()
        {
            // A fresh temp folder receives a copy of the first run's data, so the second run
            // starts from that saved state.
            var data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            using (var run = new GameRun())
            {
                Open(run, Free2);
                Tap(run, 228);
                Tap(run, 852);
                run.Do("click /Game/Top/Back", InMenu, 15);
                Copy(run.Data, data);
            }
            using var again = new GameRun(data: data);
            Open(again, Free2);
            // Regions 0 and 3, filled by 228 and 852, come back hidden. Key 1 is done, so key 2 is
            // selected.
            Assert.Equal(new[] { false, true, true, false }, Picture.GetImages().Select(r => r.gameObject.activeSelf));
            Assert.True(Find(Swatch + "[0]/Done").activeSelf);
            Assert.Equal("2", Selected.Key);
            Assert.Contains("status=continued", again.Printed);
        }

        [Fact]
        public void ShareSavesAndOpensGameOverEscapeSavesAndReturns()
        {
            using var run = new GameRun();
            Open(run, Free2);
            Tap(run, 228);
            Until(() => Saved("free2") != null);
            Tap(run, 852);
            // Share must save both taps before Game Over shows.
            run.Do("click /Game/Top/Share", () => Window("Game Over") != null);
            Assert.Equal(2, Saved("free2").History.Count);
            run.Do("key escape", () => Window("Game Over") == null);
            Tap(run, 436);
            // Escape from the picture saves the third tap and returns to the menu within 15.
            run.Do("key escape", InMenu, 15);
            Assert.Equal(3, Saved("free2").History.Count);
        }

        static object Comp(string type, object fields = null) => new { type, fields = fields ?? new { } };
        static object Ref(string path) => new { @ref = path };
        /// <summary>
        /// The mesh is a square of half-size s centred at the origin, with vertices ordered
        /// bottom-left, top-left, top-right, bottom-right and two triangles (0,1,2) and (0,2,3).
        /// </summary>
        static object Mesh(int s) => new { @new = "Mesh", vertices = new[] { new[] { -s, -s, 0 }, new[] { -s, s, 0 }, new[] { s, s, 0 }, new[] { s, -s, 0 } }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };

        /// <summary>Makes the served content's picture free2 n (up to 16) squares, each of its own colour.</summary>
        static void Squares(string root, int n)
        {
            // Index i is at once the symbol key, the region name and the number entry.
            var ids = Enumerable.Range(0, n);
            // Regions are 4 units wide (Mesh(2)) and placed 4 per row on a 4-unit grid, so they
            // abut. i=0 sits at (-6,-6), i=5 at (-2,-2) and i=11 at (6,2). The outline (Mesh(8),
            // -8..8) covers all 16 slots one unit nearer at z -1.
            var picture = new
            {
                name = "free2",
                components = new[] { Comp("AssetImage", new { _generateSymbols = ids.Select(i => Ref($"Symbols/{i}#LayerSymbolItem")) }) },
                children = new object[] {
                    new { name = "Symbols", children = ids.Select(i => new { name = $"{i}", components = new[] { Comp("LayerSymbolItem", new { Key = $"{i}", Color = new[] { i % 2, 0, 1, 1 } }) } }) },
                    new { name = "Outline", position = new[] { 0, 0, -1 }, components = new[] { Comp("MeshFilter", new { sharedMesh = Mesh(8) }), Comp("MeshRenderer"),
                        Comp("SVGImporter.SVGRenderer", new { vectorGraphics = new { layers = new[] { new { shapes = new[] { new { fill = new { } } } } } } }) } },
                    new { name = "Regions", children = ids.Select(i => new { name = $"{i}", layer = 8, position = new[] { i % 4 * 4 - 6, i / 4 * 4 - 6, 0 },
                        components = new[] { Comp("MeshFilter", new { sharedMesh = Mesh(2) }), Comp("MeshRenderer"), Comp("MeshCollider", new { sharedMesh = Mesh(2) }),
                            Comp("LayerImageItem", new { _meshFilter = Ref($"Regions/{i}#MeshFilter"), _meshRenderer = Ref($"Regions/{i}#MeshRenderer"), _symbolItem = Ref($"Symbols/{i}#LayerSymbolItem") }) } }) } }
            };
            // Overwrites the served asset bundle text for free2 with the single asset under
            // assets.free2.
            File.WriteAllText(Path.Combine(root, "pictures/free2.android.asc"), JsonSerializer.Serialize(new { assets = new { free2 = picture } }));
            var numbers = new NumbersModel();
            // Gives every region index a number entry of scale 1 in the binary numbers file.
            foreach (var i in ids) numbers.Numbers[i] = new NumbersModel.NumberModel { Scale = 1 };
            using (var file = File.Create(Path.Combine(root, "pictures/free2.asn"))) new BinaryFormatter().Serialize(file, numbers);
        }
    }
}
