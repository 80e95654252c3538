using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.GameScene;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The drag-and-drop tutorial ("Tutorial", BuildScene.Tutorial): a picture of seven pieces; pieces 0
    /// and 1 fly in by themselves, piece 2 is dragged in the first part, pieces 3 to 6 in the second.
    /// The cast camera sits at the origin with orthographicSize 9.6, so a screen pixel is 0.01 world
    /// unit and the canvas (scale 0.01) lines up with it. The piece renderers lie under the whole
    /// picture's renderer, in index order; the scene's canvas lies under the manager (its children go
    /// when the menu is loaded over the tutorial), the speakers' canvas and camera are roots of their own.
    /// </summary>
    public static class TutorialScene
    {
        const int Pieces = 7;
        const int PieceSize = 600;

        // The sprites' default material, as the editor gives every sprite renderer.
        static Material SpriteMaterial;

        public static void Build()
        {
            SpriteMaterial = NewMaterial("Sprites-Default");
            var root = Obj("Tutorial");
            var manager = root.AddComponent<TutorialManager>();

            var cameraGo = Obj("CastCamera");
            cameraGo.tag = "MainCamera";
            cameraGo.transform.position = new Vector3(0, 0, -10);
            var castCamera = Add<Camera>(cameraGo, ("orthographic", true), ("orthographicSize", 9.6f));

            // The picture: the whole picture's renderer (shown at the end) and a renderer per piece.
            var model = Obj("Model", root);
            model.transform.position = new Vector3(0, 1, 0);
            model.transform.localScale = Vector3.one * 0.01f;
            var picture = NewSprite("Picture", PieceSize, PieceSize, 1);
            var whole = Add<SpriteRenderer>(model, ("sprite", picture), ("sharedMaterial", SpriteMaterial), ("enabled", false));
            for (var i = 0; i < Pieces; i++)
            {
                Add<SpriteRenderer>(Obj("Piece" + i, model), ("sprite", NewSprite("Piece " + i, PieceSize, PieceSize, 1)), ("sharedMaterial", SpriteMaterial));
            }

            var canvasGo = UI("Canvas", root.transform, 1080, 1920);
            canvasGo.layer = 5;
            canvasGo.transform.localScale = Vector3.one * 0.01f;
            Add<Canvas>(canvasGo, ("renderMode", RenderMode.ScreenSpaceCamera), ("worldCamera", castCamera));
            var canvas = canvasGo.transform;

            var bounds = UI("Bounds", canvas, 1080, 1200, 0, 100);
            var winPos = UI("WinModelPos", canvas, 600, 600, 0, 300);

            // Progress: the first part's stage and the second part's.
            var stages = UI("Stages", canvas, 600, 120, 0, 820);
            var first = Stage("First", stages.transform, -60);
            var second = Stage("Second", stages.transform, 60);

            // The pieces to drop: part 1 (pieces 0-2) shows first, part 2 (pieces 3-6) replaces it.
            var part1 = UI("Part1", canvas, 1080, 300, 0, -600);
            var part2 = UI("Part2", canvas, 1080, 300, 0, -600);
            var showPart2 = Anim(part2, ("Show 2 part", 0.5f));
            part2.SetActive(false);
            var polygons = new TutorialUIpolygons[Pieces];
            for (var i = 0; i < Pieces; i++)
            {
                var x = i < 3 ? (i - 1) * 300 : (i - 4.5f) * 240;
                polygons[i] = Polygon(i, (i < 3 ? part1 : part2).transform, x, i >= 2);
            }

            // The finger that shows how to drag piece 2 onto the picture.
            var fingerFrom = UI("FingerFrom", canvas, 0, 0, 300, -600);
            var fingerTo = UI("FingerTo", canvas, 0, 0, 0, 100);
            var finger = UI("Finger", canvas, 0, 0, 300, -600);
            var fingerImage = Add<Image>(UI("Image", finger.transform, 150, 150));
            finger.SetActive(false);

            var white = Add<Image>(UI("White", canvas, 1080, 1920), ("color", new Color(1, 1, 1, 0)));
            var block = UI("Block", canvas, 1080, 1920);
            Add<Image>(block, ("color", Color.clear));
            var stop = Button("Stop", canvas, manager, "StopTutorial", 150, 150, 440, 860).gameObject;

            // The speakers: the fullscreen welcome dialog and the top dialog.
            var speakersGo = UI("Speakers", null, 1080, 1920);
            speakersGo.layer = 5;
            speakersGo.transform.localScale = Vector3.one * 0.01f;
            var speakers = Add<Canvas>(speakersGo, ("renderMode", RenderMode.ScreenSpaceCamera), ("worldCamera", castCamera));
            var fullscreen = UI("Fullscreen", speakersGo.transform, 1080, 1920);
            var dialog = UI("Dialog", fullscreen.transform, 900, 700);
            var dialogAnim = Anim(dialog, ("Dialog show", 0.5f), ("Dialog hide", 0.5f));
            var dialogText = Text("Text", dialog.transform, 800, 400, 0, 100, LocalizeKeys.tutorial_text1);
            var next = Button("Continue", dialog.transform, manager, "CloseDialog", 500, 150, 0, -250);
            var buttonText = Text("Text", next.transform, 500, 150, 0, 0, LocalizeKeys.button_continue);
            var topGo = UI("Top", speakersGo.transform, 1080, 300, 0, 700);
            var topDialog = UI("Dialog", topGo.transform, 1000, 250);
            var topAnim = Anim(topDialog, ("Dialog Top show", 0.5f), ("Dialog Top hide", 0.5f), ("Dialog Top next", 0.5f));
            var topText = Text("Text", topDialog.transform, 900, 200, 0, 0, LocalizeKeys.tutorial_text2);
            var topView = Add<TopDialogView>(topDialog, ("key", LocalizeKeys.tutorial_text2), ("m_text", topText));

            manager.spriteRenderer = whole;
            manager.bounds = (RectTransform)bounds.transform;
            manager.uiModelWinPos = (RectTransform)winPos.transform;
            manager.polygonUIs = polygons;
            manager.first = first;
            manager.second = second;
            manager.castCamera = castCamera;
            manager.anim2partPolygons = showPart2;
            manager.whiteElements = new Graphic[] { white };
            manager.solid = NewMaterial("Solid");
            manager.gradient = NewMaterial("Gradient");
            manager.stopTutorial = stop;
            manager.block = block;
            manager.finger = finger.transform;
            manager.fingerFrom = fingerFrom.transform;
            manager.fingerTo = fingerTo.transform;
            manager.fingerImage = fingerImage;
            manager.fullscreenDialogAnim = dialogAnim;
            manager.fullscreenDialogText = dialogText;
            manager.fullscreenButtonText = buttonText;
            manager.topDialogAnim = topAnim;
            manager.topDialogText = topText;
            manager.topDialogView = topView;
            manager.canvasSpeakers = speakers;

            Add<EventSystem>(Obj("EventSystem"));
        }

        // A piece to drop: its fill (moved onto the picture) and its outline, shown while it moves.
        static TutorialUIpolygons Polygon(int index, Transform parent, float x, bool draggable)
        {
            var go = UI("Polygon" + index, parent, 200, 200, x, 0);
            var sprite = NewSprite("Polygon " + index, PieceSize, PieceSize, 1);
            var fill = Obj("Fill", go);
            fill.transform.localPosition = new Vector3(0, 0, 0.2f);
            var fillRenderer = Add<SpriteRenderer>(fill, ("sprite", sprite), ("sharedMaterial", SpriteMaterial));
            var outline = Obj("Outline", fill);
            var outlineRenderer = Add<SpriteRenderer>(outline, ("sprite", sprite), ("sharedMaterial", SpriteMaterial), ("enabled", false));
            var polygon = Add<TutorialUIpolygons>(go, ("fill", fillRenderer), ("outline", outlineRenderer), ("scale", 1f));
            if (draggable) Add<TutorialDragAndDrop>(go, ("index", index));
            return polygon;
        }

        static StageUI Stage(string name, Transform parent, float x)
        {
            var go = UI(name, parent, 96, 96, x, 0);
            var main = Add<Image>(go);
            var completed = Add<Image>(UI("Completed", go.transform, 96, 96), ("fillAmount", 0f));
            var current = Add<Image>(UI("Current", go.transform, 96, 96), ("fillAmount", 0f));
            var complete = UI("Complete", go.transform, 51, 51);
            Add<Image>(complete);
            complete.SetActive(false);
            var line = UI("Line", go.transform, 4, 40);
            Add<Image>(line);
            var centerPoint = UI("CenterPoint", go.transform, 20, 20);
            Add<Image>(centerPoint);
            return Add<StageUI>(go,
                ("active", NewSprite("Stage active", 96, 96)),
                ("future", NewSprite("Stage future", 51, 51)),
                ("mainSprite", main),
                ("completed", completed),
                ("current", current),
                ("complete", complete),
                ("line", (RectTransform)line.transform),
                ("lines", new[] { (RectTransform)line.transform }),
                ("centerPoint", centerPoint));
        }
    }
}
