/*
 * Builds the first scene's objects in code, handing each component its references through named
 * fields as it is added. Every object is created before any component that takes it: the UI camera
 * before the Windows canvas, and WindowsManager, SceneTools and the splash before MainManager.
 * ServerConnector is likewise created before DataManager.
 */
using EZ;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The first build scene: the managers that live for the whole run (MainManager with DataManager
    /// and ServerConnector, AdsProvider, WindowsManager on its canvas with the UI camera, SceneTools
    /// with its white cover), the loading splash, the event system, AndroidLogger and a hidden CheatButton.
    /// </summary>
    public static class InitializingScene
    {
        public static void Build()
        {
            var camera = Add<Camera>(Obj("UICamera"));

            var windows = Obj("Windows");
            Size(windows, 1080, 1920);
            Add<Canvas>(windows, ("worldCamera", camera));
            var container = Obj("Container", windows);
            Size(container, 1080, 1920);
            var rewardBg = Obj("RewardBackground", windows, false);
            Add<Image>(rewardBg);
            var windowsManager = Add<WindowsManager>(windows, ("m_container", (RectTransform)container.transform), ("m_backgroundReward", rewardBg));

            var tools = Obj("SceneTools");
            Size(tools, 1080, 1920);
            // Sorting order 100 puts the white cover above the splash at 50 and the Windows canvas
            // at the default 0.
            Add<Canvas>(tools, ("sortingOrder", 100));
            var cover = Add<Image>(Obj("WhiteCover", tools), ("color", Color.white));
            var sceneTools = Add<SceneTools>(tools, ("loadImage", cover));

            var splash = Obj("LoadingSplash");
            Size(splash, 1080, 1920);
            Add<Canvas>(splash, ("sortingOrder", 50));
            Add<Image>(Obj("Background", splash));
            Add<Image>(Obj("Logo", splash));

            var main = Obj("MainManager");
            var ads = Add<AdsProvider>(Obj("AdsProvider", main));
            // ServerConnector sits on the MainManager object itself, while AdsProvider gets a
            // child object of its own.
            var server = Add<ServerConnector>(main);
            Add<DataManager>(main, ("m_serverConnector", server));
            // Resources.Load returns null when no GameConfig asset sits under a Resources folder,
            // and that null is what MainManager's field then gets.
            Add<MainManager>(main, ("windowsManager", windowsManager), ("m_module", ads), ("m_splash", splash),
                ("m_gameConfig", Resources.Load<GameConfig>("GameConfig")), ("m_sceneTools", sceneTools));

            Add<EventSystem>(Obj("EventSystem"));
            var canvas = Obj("Canvas");
            Size(canvas, 1080, 1920);
            Add<Canvas>(canvas);
            // The cheat button hangs under a canvas of its own, apart from the Windows canvas.
            var cheat = Obj("CheatButton", canvas);
            Add<Image>(cheat);
            Add<Button>(cheat);
            Add<CheatButton>(cheat);
            Add<AndroidLogger>(Obj("AndroidLogger"));
        }
    }
}
