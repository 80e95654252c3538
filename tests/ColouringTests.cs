using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using StandIn;
using UnityEngine;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    /// <summary>Issue 6: open a picture from a library tile, colour it, resume it, leave it.</summary>
    public class ColouringTests
    {
        const string Tiles = "/Menu/Pages/Library/New/Viewport/Content/Pair(Clone)";
        const string Swatch = "/Game/Content/Bottom/Symbols/Pages/Page(Clone)/UISymbolItem(Clone)";

        static AssetImage Picture => GameManager.CurrentWorkData.AssetImageInstance;
        static LayerImageItem Region(int i) => Picture.GetImages()[i];
        static LayerSymbolItem Selected => (LayerSymbolItem)Field(GameManager.Instance, "m_currentSelectedSymbol");
        static GameObject At(string path) => Host.Commands.Find(path);
        static GameObject Window(string name) => Find("/Windows/Container/" + name + "(Clone)");
        static WorkData Saved(string id) => MainManager.Instance.SavedWorksList.WorkOfImageId(id);

        static void Open(GameRun run, string tile)
        {
            Until(() => At(tile + "/Waiter")?.activeSelf == false);
            run.Do("click " + tile, () => GameManager.Instance != null && Selected != null, 20);
        }

        /// <summary>A tap on the tap surface over region i, at its screen position through the main camera.</summary>
        static void Tap(GameRun run, int i)
        {
            var p = Camera.main.WorldToScreenPoint(Region(i).transform.position);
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
            Assert.Null(Find("/Game"));
            Open(run, $"{Tiles}[1]/Left");
            Assert.Equal("free2", GameManager.CurrentWorkData.ImageID);
            Assert.Equal(4, Picture.GetImages().Count);
            Assert.NotNull(Picture.NumberModelPtr);
        }

        [Fact]
        public void ColouringThePictureToTheEndOpensGameOverAndMyWorksListsIt()
        {
            using var run = new GameRun();
            Open(run, $"{Tiles}[1]/Left");
            Assert.Equal(new Vector2(0, 3.125f), (Vector2)Picture.transform.position + Picture.Center);
            var start = Camera.main.orthographicSize;
            foreach (var x in new[] { 228, 852, 436 })
                run.Do($"click /Game/Tap Area {x} 1123", () => !HostInput.Pending);
            Until(() => !Region(1).gameObject.activeSelf);
            Assert.Equal(start, Camera.main.orthographicSize);
            var numbers = (Material)Field(Region(2), "m_numberMaterial");
            Assert.Equal(1, numbers.GetFloat("_Transparency"));
            run.Do("pinch 5", () => !HostInput.Pending);
            Assert.True(Camera.main.orthographicSize < start / 4);
            Assert.Equal(0, numbers.GetFloat("_Transparency"));
            var at = Camera.main.transform.position;
            run.Do("pan 200 0", () => !HostInput.Pending);
            Assert.NotEqual(at, Camera.main.transform.position);
            run.Do("pinch 0.1", () => !HostInput.Pending);
            Tap(run, 2);
            Until(() => Window("Game Over") != null, 15);
            Until(() => Window("Game Over").GetComponentInChildren<UnityEngine.UI.RawImage>().texture != null);
            Assert.Contains("Event picture_completed picture_id=free2", run.Printed);
            Assert.True(Saved("free2").Completed);
            run.Do("key escape", () => Window("Game Over") == null);
            run.Do("click /Game/Top/Back", () => Find("/Menu") != null && Find("/Game") == null, 15);
            run.Do("click /Menu/Tabs/MyWorks");
            Until(() => UnityEngine.Object.FindObjectsOfType<ModelUI>().Any(t => t.isActiveAndEnabled
                && ((WorkData)Field(t, "<Work>k__BackingField"))?.ImageID == "free2" && ((GameObject)Field(t, "_completed")).activeSelf));
        }

        [Fact]
        public void ATapFillsARegionOfTheSelectedColourAndTintsAnotherWrong()
        {
            using var run = new GameRun();
            Open(run, $"{Tiles}[1]/Left");
            Assert.Equal("1", Selected.Key);
            run.Do("click /Game/Tap Area 436 1123", () => !HostInput.Pending);
            Assert.True(Region(1).gameObject.activeSelf);
            Assert.False(Region(1).IsComplete);
            Assert.All(Region(1).GetComponent<MeshFilter>().sharedMesh.colors, c => Assert.Equal((Vector3)(Vector4)Selected.Color, (Vector3)(Vector4)c));
            Assert.Empty(GameManager.CurrentWorkData.History);
            run.Do("click /Game/Tap Area 228 1123", () => !Region(0).gameObject.activeSelf);
            Assert.True(Region(0).IsComplete);
            Assert.Equal(new[] { 0 }, GameManager.CurrentWorkData.History.Keys);
        }

        [Fact]
        public void ASwatchShowsItsColoursProgressAndAFinishedColourHandsTheSelectionOn()
        {
            using var run = new GameRun();
            Open(run, $"{Tiles}[1]/Left");
            Assert.Equal(1.2f, At(Swatch + "[0]").transform.localScale.x);
            run.Do("click /Game/Tap Area 228 1123", () => !HostInput.Pending);
            Assert.False(At(Swatch + "[0]/Done").activeSelf);
            Assert.Equal("1", Selected.Key);
            run.Do($"click {Swatch}[2]", () => Selected.Key == "3");
            Assert.Equal(1f, At(Swatch + "[0]").transform.localScale.x);
            Assert.Equal(1.2f, At(Swatch + "[2]").transform.localScale.x);
            run.Do("click /Game/Tap Area 644 1123", () => !HostInput.Pending);
            Assert.True(At(Swatch + "[2]/Done").activeSelf);
            Assert.Equal("1", Selected.Key);
            Assert.Equal(1.2f, At(Swatch + "[0]").transform.localScale.x);
        }

        [Fact]
        public void TwelveColoursTakeTwoPagesWithDotsAndEveryTenthTapSaves()
        {
            var root = Squares(12);
            using var run = new GameRun(root: root);
            Open(run, $"{Tiles}[1]/Left");
            Assert.Equal(2, Find("/Game/Content/Bottom/Symbols/Pages").transform.childCount);
            Assert.Equal(2, Find("/Game/Content/Bottom/Points").transform.childCount);
            Tap(run, 0);
            Until(() => Saved("free2")?.History.Count == 1);
            Assert.NotEmpty(Directory.GetFiles(run.Data, "free2.asi1", SearchOption.AllDirectories));
            for (var i = 1; i < 10; i++) Tap(run, i);
            Wait(1);
            Assert.Equal(1, Saved("free2").History.Count);
            Tap(run, 10);
            Until(() => Saved("free2").History.Count == 11);
            Directory.Delete(root, true);
        }

        [Fact]
        public void ReopeningAStartedPictureReplaysItsHistory()
        {
            string data;
            using (var run = new GameRun())
            {
                data = run.Data;
                Open(run, $"{Tiles}[1]/Left");
                run.Do("click /Game/Tap Area 228 1123", () => !HostInput.Pending);
                run.Do("click /Game/Tap Area 852 1123", () => !HostInput.Pending);
                run.Do("click /Game/Top/Back", () => Find("/Menu") != null && Find("/Game") == null, 15);
            }
            using var again = new GameRun(data: data);
            Open(again, $"{Tiles}[1]/Left");
            Assert.Equal(new[] { false, true, true, false }, Picture.GetImages().Select(r => r.gameObject.activeSelf));
            Assert.True(At(Swatch + "[0]/Done").activeSelf);
            Assert.Equal("2", Selected.Key);
            Assert.Contains("status=continued", again.Printed);
        }

        [Fact]
        public void ShareSavesAndOpensGameOverBackAndEscapeSaveAndReturn()
        {
            using var run = new GameRun();
            Open(run, $"{Tiles}[1]/Left");
            run.Do("click /Game/Tap Area 228 1123", () => !HostInput.Pending);
            run.Do("click /Game/Top/Share", () => Window("Game Over") != null);
            Assert.Single(Saved("free2").History);
            run.Do("key escape", () => Window("Game Over") == null);
            run.Do("click /Game/Tap Area 852 1123", () => !HostInput.Pending);
            run.Do("key escape", () => Find("/Menu") != null && Find("/Game") == null, 15);
            Assert.Equal(2, Saved("free2").History.Count);
            Open(run, $"{Tiles}[1]/Right");
            run.Do("click /Game/Tap Area 228 1123", () => !HostInput.Pending);
            run.Do("click /Game/Top/Back", () => Find("/Menu") != null && Find("/Game") == null, 15);
            Assert.Single(Saved("free1").History);
        }

        /// <summary>A copy of the served content whose picture free2 is n (up to 16) squares of n colours, one a square.</summary>
        static string Squares(int n)
        {
            var root = Path.Combine(Path.GetTempPath(), "t6-" + Guid.NewGuid().ToString("N"));
            foreach (var f in Directory.GetFiles(Content, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(root, Path.GetRelativePath(Content, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            string Mesh(int w, int h) => $"{{\"new\":\"Mesh\",\"vertices\":[[-{w},-{h},0],[-{w},{h},0],[{w},{h},0],[{w},-{h},0]],\"triangles\":[0,1,2,0,2,3]}}";
            var ids = Enumerable.Range(0, n);
            var symbols = string.Join(",", ids.Select(i => $"{{\"name\":\"{i}\",\"components\":[{{\"type\":\"LayerSymbolItem\",\"fields\":{{\"Key\":\"{i}\",\"Color\":[{i % 2},0,1,1]}}}}]}}"));
            var regions = string.Join(",", ids.Select(i => $"{{\"name\":\"{i}\",\"layer\":8,\"position\":[{i % 4 * 4 - 6},{i / 4 * 4 - 4},0],\"components\":[{{\"type\":\"MeshFilter\",\"fields\":{{\"sharedMesh\":{Mesh(2, 2)}}}}},{{\"type\":\"MeshRenderer\"}},{{\"type\":\"MeshCollider\",\"fields\":{{\"sharedMesh\":{Mesh(2, 2)}}}}},"
                + $"{{\"type\":\"LayerImageItem\",\"fields\":{{\"_meshFilter\":{{\"ref\":\"Regions/{i}#MeshFilter\"}},\"_meshRenderer\":{{\"ref\":\"Regions/{i}#MeshRenderer\"}},\"_symbolItem\":{{\"ref\":\"Symbols/{i}#LayerSymbolItem\"}}}}}}]}}"));
            File.WriteAllText(Path.Combine(root, "pictures/free2.android.asc"),
                $"{{\"assets\":{{\"free2\":{{\"name\":\"free2\",\"components\":[{{\"type\":\"AssetImage\",\"fields\":{{\"_generateSymbols\":[{string.Join(",", ids.Select(i => $"{{\"ref\":\"Symbols/{i}#LayerSymbolItem\"}}"))}]}}}}],\"children\":["
                + $"{{\"name\":\"Symbols\",\"children\":[{symbols}]}},{{\"name\":\"Outline\",\"position\":[0,0,-1],\"components\":[{{\"type\":\"MeshFilter\",\"fields\":{{\"sharedMesh\":{Mesh(8, 8)}}}}},{{\"type\":\"MeshRenderer\"}},{{\"type\":\"SVGImporter.SVGRenderer\",\"fields\":{{\"vectorGraphics\":{{\"layers\":[{{\"shapes\":[{{\"fill\":{{}}}}]}}]}}}}}}]}},"
                + $"{{\"name\":\"Regions\",\"children\":[{regions}]}}]}}}}}}");
            var numbers = new NumbersModel();
            foreach (var i in ids) numbers.Numbers[i] = new NumbersModel.NumberModel { Scale = 1, Number = i + 1 };
            using (var file = File.Create(Path.Combine(root, "pictures/free2.asn"))) new BinaryFormatter().Serialize(file, numbers);
            return root;
        }
    }
}
