using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The colouring screen ("Game", BuildScene.Game): the objects, references and inspector wiring its
    /// scripts use. The canvas shares the main camera's world at its starting size (canvas unit = 1/48
    /// world unit, camera orthographicSize 20 at the origin), so m_center sits on the free area between
    /// the top bar and the swatch panel.
    /// </summary>
    public static class GameScene
    {
        internal const float CanvasScale = 1f / 48f;

        public static void Build()
        {
            var manager = Obj("GameManager");
            var gameManager = manager.AddComponent<GameManager>();

            // The picture's camera: Camera.main, zoomed and panned by ZoomCamera within the free area.
            var cameraGo = Obj("Main Camera");
            cameraGo.tag = "MainCamera";
            cameraGo.transform.position = new Vector3(0, 0, -10);
            var camera = Add<Camera>(cameraGo, ("orthographic", true), ("orthographicSize", 20f));
            var leftTop = Obj("Left Top", cameraGo);
            leftTop.transform.position = new Vector3(-10.75f, 15.8f, 0);
            var rightBottom = Obj("Right Bottom", cameraGo);
            rightBottom.transform.position = new Vector3(10.75f, -9.6f, 0);
            var zoomCamera = Add<ZoomCamera>(cameraGo);
            zoomCamera.BoxBounds = new ZoomCamera.Box { m_leftTop = leftTop.transform, m_rightBottom = rightBottom.transform };

            // The preview camera, rendering on demand.
            var photo = Obj("Picture Photographer");
            var photoCameraGo = Obj("Photo Camera", photo);
            photoCameraGo.transform.localPosition = new Vector3(0, 0, -10);
            var photoCamera = Add<Camera>(photoCameraGo, ("orthographic", true), ("orthographicSize", 10f));
            var photographer = Add<PicturePhotographer>(photo, ("m_photoCamera", photoCamera), ("m_mainCamera", camera));

            var globalCenter = UI("Global Center", manager.transform, 0, 0);

            // The screen's UI.
            var canvasGo = UI("Game", null, 1080, 1920);
            canvasGo.layer = 5;
            canvasGo.transform.localScale = Vector3.one * CanvasScale;
            Add<Canvas>(canvasGo, ("renderMode", RenderMode.ScreenSpaceCamera), ("worldCamera", camera));
            var canvasRect = (RectTransform)canvasGo.transform;

            // The tap surface behind the UI: a tap with its screen position colours the picture.
            var tap = UI("Tap Area", canvasGo.transform, 1080, 1920);
            Add<Image>(tap, ("color", Color.clear));
            Wiring.AddPersistent(Add<Button>(tap).onClick, gameManager, "CheckClickItem");

            var content = UI("Content", canvasGo.transform, 1080, 1920);
            var center = UI("Center", content.transform, 1080, 1220, 0, 150);

            // Top bar: back, share and the test build's bug reporter.
            var top = UI("Top", canvasGo.transform, 1080, 200, 0, 860);
            Add<IPhoneXSpacing>(top, ("top", true));
            Button("Back", top.transform, gameManager, "BackToMenu", 150, 150, -440, 0);
            Button("Share", top.transform, gameManager, "Share", 150, 150, 440, 0);
            var jira = UI("Jira", top.transform, 150, 150, 280, 0);
            var icon = UI("Icon", jira.transform, 150, 150);
            Add<Image>(icon);
            var jiraImage = Add<SendJiraImage>(jira, ("m_photographer", photographer), ("m_icon", icon));
            var trigger = Add<EventTrigger>(icon);
            trigger.triggers.Add(Trigger(EventTriggerType.PointerDown, jiraImage, "OnPointerDownHandler"));
            trigger.triggers.Add(Trigger(EventTriggerType.PointerUp, jiraImage, "OnPointerUpHandler"));

            // Bottom bar: pages of numbered swatches with page dots.
            var bottom = UI("Bottom", content.transform, 1080, 500, 0, -710);
            var bottomLayout = Add<LayoutElement>(bottom);
            Add<IPhoneXSpacing>(bottom, ("bottom", true));
            var symbols = UI("Symbols", bottom.transform, 1080, 432, 0, 34);
            var scroll = Add<ScrollRect>(symbols, ("horizontal", true), ("vertical", false));
            var pages = UI("Pages", symbols.transform, 1080, 432);
            scroll.content = (RectTransform)pages.transform;
            var snap = Add<HorizontalScrollSnap>(symbols);
            Set(snap, "_scroll_rect", scroll);
            var fitter = Add<ContentSizeFitter>(pages, ("enabled", false));
            var points = UI("Points", bottom.transform, 1080, 40, 0, -220);

            var panel = Add<UISymbolsPanel>(symbols,
                ("m_canvasRectTransform", canvasRect),
                ("m_scrollSnap", snap),
                ("m_uiSymbolItemPrefab", SwatchPrefab()),
                ("m_uiSymbolsPagePrefab", PagePrefab()),
                ("m_pointPrefab", PointPrefab()),
                ("m_pointsContainer", points.transform),
                ("m_sizeFitter", fitter));

            // The ending: congratulations text shown by its animation.
            var congratz = UI("Congratz", canvasGo.transform, 1080, 200, 0, 700);
            var congratzText = Add<Text>(congratz);
            var endAnimation = Anim(congratz, ("Congratz", 1f));

            Set(gameManager, "m_zoomCamera", zoomCamera);
            Set(gameManager, "m_symbolsPanel", panel);
            Set(gameManager, "m_modelLayer", (LayerMask)(1 << 8));
            Set(gameManager, "m_picturePhotographer", photographer);
            Set(gameManager, "m_center", (RectTransform)center.transform);
            Set(gameManager, "m_globalCenter", (RectTransform)globalCenter.transform);
            Set(gameManager, "m_allContent", (RectTransform)content.transform);
            Set(gameManager, "m_bottomUI", bottomLayout);
            Set(gameManager, "m_endAnimation", endAnimation);
            Set(gameManager, "m_congratzText", congratzText);

            RuntimeImageSaverObjects(canvasGo.transform);

            Add<EventSystem>(Obj("EventSystem"));
        }

        // Renders the picture to an off-screen texture on demand (a debug capture; nothing calls it).
        static void RuntimeImageSaverObjects(Transform canvas)
        {
            var saverGo = Obj("Runtime Image Saver");
            var renderCameraGo = Obj("Render Camera", saverGo);
            renderCameraGo.transform.localPosition = new Vector3(0, 0, -10);
            var renderCamera = Add<Camera>(renderCameraGo, ("orthographic", true), ("orthographicSize", 20f));
            var model = Obj("SVG", saverGo);
            var sprite = Obj("Model", model);
            var outline = Obj("Outline", model);
            var outlineMesh = Add<MeshFilter>(outline, ("sharedMesh", new Mesh()));
            Add<MeshRenderer>(outline);
            var bl = Obj("BL", saverGo);
            bl.transform.localPosition = new Vector3(-10, -10, 0);
            var tr = Obj("TR", saverGo);
            tr.transform.localPosition = new Vector3(10, 10, 0);
            var image = UI("Runtime Image", canvas, 1080, 1920);
            Add<RuntimeImageSaver>(saverGo,
                ("gradientMaterial", NewMaterial("Gradient")),
                ("solidMaterial", NewMaterial("Solid")),
                ("image", Add<RawImage>(image)),
                ("renderCamera", renderCamera),
                ("tutorialImage", Obj("Tutorial Image", saverGo)),
                ("BL", bl.transform),
                ("TR", tr.transform),
                ("_modelRenderer", Add<SpriteRenderer>(sprite)),
                ("_outlineMesh", outlineMesh),
                ("_parent", model.transform));
        }

        // One swatch (tapped through its IPointerClickHandler): its colour, its number and a done mark.
        static UISymbolItem SwatchPrefab()
        {
            var go = Prefabs.NewAsset("UISymbolItem");
            ((RectTransform)go.transform).sizeDelta = new Vector2(216, 216);
            var colour = Add<Image>(go);
            var number = UI("Number", go.transform, 216, 216);
            var done = UI("Done", go.transform, 80, 80, 60, -60);
            Add<Image>(done);
            done.SetActive(false);
            var item = Add<UISymbolItem>(go, ("m_color", colour), ("m_number", Add<Text>(number)), ("m_done", done));
            go.SetActive(false);
            return item;
        }

        static TableLayoutGroup PagePrefab()
        {
            var go = Prefabs.NewAsset("Page");
            var page = Add<TableLayoutGroup>(go);
            go.SetActive(false);
            return page;
        }

        static Image PointPrefab()
        {
            var go = Prefabs.NewAsset("Point");
            ((RectTransform)go.transform).sizeDelta = new Vector2(20, 20);
            var point = Add<Image>(go);
            go.SetActive(false);
            return point;
        }

        internal static GameObject UI(string name, Transform parent, float width, float height, float x = 0, float y = 0)
        {
            var go = Obj(name, parent);
            var rect = (RectTransform)go.transform;
            rect.sizeDelta = new Vector2(width, height);
            rect.localPosition = new Vector3(x, y, 0);
            return go;
        }

        internal static Button Button(string name, Transform parent, Object target, string method, float width, float height, float x, float y, object arg = null)
        {
            var go = UI(name, parent, width, height, x, y);
            Add<Image>(go);
            var button = Add<Button>(go);
            Wiring.AddPersistent(button.onClick, target, method, arg);
            return button;
        }

        internal static EventTrigger.Entry Trigger(EventTriggerType type, Object target, string method)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            Wiring.AddPersistent(entry.callback, target, method);
            return entry;
        }

        /// <summary>An Animation holding named clips of the given lengths; the first is its default clip.</summary>
        internal static Animation Anim(GameObject go, params (string name, float length)[] clips)
        {
            var animation = Add<Animation>(go);
            foreach (var (name, length) in clips)
            {
                var clip = new AnimationClip { name = name };
                Set(clip, "length", length);
                animation.AddClip(clip, name);
                if (animation.clip == null) animation.clip = clip;
            }
            return animation;
        }

        internal static Material NewMaterial(string name)
        {
            return new Material(Shader.Find("Sprites/Default")) { name = name };
        }

        internal static Sprite NewSprite(string name, int width, int height, float pixelsPerUnit = 100)
        {
            var sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
            sprite.name = name;
            return sprite;
        }
    }
}
