using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>The billing test scene: TestIAP with its Buy and Show buttons, and the Subscriptions region dump.</summary>
    public static class TestIAPScene
    {
        public static void Build()
        {
            var events = Obj("EventSystem");
            Add<EventSystem>(events);
            // What MainManager.Awake does for the game's scenes: the persistent services, initialized once.
            Resources.Load<GameConfig>("GameConfig").Init();
            Add<SceneTools>(events).Init();
            var canvas = Obj("TestIAP");
            Size(canvas, 1080, 1920);
            Add<Canvas>(canvas);
            Add<TestIAP>(canvas, ("buyButton", Button(canvas, "Buy", 100)), ("showButton", Button(canvas, "Show", -100)));
            Add<Subscriptions>(canvas);
        }

        static Button Button(GameObject parent, string name, float y)
        {
            var go = Obj(name, parent);
            Size(go, 600, 150, 0, y);
            Add<Image>(go);
            Add<Text>(Obj("Label", go), ("text", name));
            return Add<Button>(go);
        }
    }
}
