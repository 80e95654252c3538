using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The menu: three pages (Library with the New and Popular lists, MyWorks with the My Works and
    /// In Progress lists, More with the settings) switched by the tab bar through PageTabToggle; the
    /// lists' own tabs show one list each. Each list is a ModelsScroll over a scroll view whose
    /// content holds a PairManager filling rows of two tiles from the Pair prefab.
    /// </summary>
    public static class MenuScene
    {
        public static void Build()
        {
            Add<EventSystem>(Obj("EventSystem"));
            var menu = Obj("Menu");
            var menuRect = Size(menu, 1080, 1920);
            Add<Canvas>(menu);

            var top = Obj("TopBar", menu);
            Size(top, 1080, 150, 0, 885);
            Add<IPhoneXSpacing>(top, ("top", true));
            Label(top, "Title", "Library");

            var pages = Obj("Pages", menu);
            Size(pages, 1080, 1620);
            var pair = PairPrefab();

            var library = Page(pages, "Library");
            var (libraryTabs, newList, popularList) = Lists(library, pair, ("New", LocalizeKeys.library_tab_new, ModelsScroll.Types.New), ("Popular", LocalizeKeys.library_tab_popular, ModelsScroll.Types.Popular));
            var works = Page(pages, "MyWorks");
            var (worksTabs, myWorksList, progressList) = Lists(works, pair, ("MyWorks", "My Works", ModelsScroll.Types.MyWorks), ("InProgress", "In Progress", ModelsScroll.Types.InProgress));
            More(Page(pages, "More"), menuRect);

            var tabBar = Obj("Tabs", menu);
            Size(tabBar, 1080, 150, 0, -885);
            Add<IPhoneXSpacing>(tabBar, ("bottom", true));
            var tabs = TabRow(tabBar, ("Library", "Library"), ("MyWorks", "My Works"), ("More", "More"));

            Add<PageTabToggle>(menu, ("fatherOfPages", pages.transform), ("tabSystem", tabs));
            Add<TabRepeatScrollToTop>(menu, ("_scrolls1", new[] { newList, popularList }), ("_scrolls2", new[] { myWorksList, progressList }),
                ("_tabToggles", new[] { libraryTabs, worksTabs }), ("_tabTogglesMain", tabs));
        }

        static GameObject Page(GameObject pages, string name)
        {
            var page = Obj(name, pages);
            Size(page, 1080, 1620);
            return page;
        }

        static Text Label(GameObject parent, string name, string text) => Add<Text>(Obj(name, parent), ("text", text));

        /// <summary>A row of tab toggles (each with its label: a fixed text, or a LocalizeKeys the lockit gives) under a TabToggles; the first is on.</summary>
        static TabToggles TabRow(GameObject row, params (string name, object label)[] items)
        {
            var toggles = new Toggle[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                var go = Obj(items[i].name, row);
                Size(go, 1080f / items.Length, 150, (i + 0.5f) * 1080f / items.Length - 540, 0);
                toggles[i] = Add<Toggle>(go, ("isOn", i == 0));
                if (items[i].label is LocalizeKeys key) Text("Label", go.transform, 1080f / items.Length, 150, 0, 0, key);
                else Label(go, "Label", (string)items[i].label);
            }
            return Add<TabToggles>(row, ("m_toggles", toggles));
        }

        /// <summary>A page's two lists under their own tab row: each tab's toggle shows its list.</summary>
        static (TabToggles, ModelsScroll, ModelsScroll) Lists(GameObject page, PairUI pair,
            (string name, object label, ModelsScroll.Types type) first, (string name, object label, ModelsScroll.Types type) second)
        {
            var row = Obj("Tabs", page);
            Size(row, 1080, 120, 0, 750);
            // Both lists wake and fill with the scene; the row's TabToggles, added after them, hides the other at its start.
            var a = List(page, first.name, first.type, pair);
            var b = List(page, second.name, second.type, pair);
            var tabs = TabRow(row, (first.name, first.label), (second.name, second.label));
            Wiring.AddPersistent(row.transform.GetChild(0).GetComponent<Toggle>().onValueChanged, a.gameObject, "SetActive");
            Wiring.AddPersistent(row.transform.GetChild(1).GetComponent<Toggle>().onValueChanged, b.gameObject, "SetActive");
            return (tabs, a, b);
        }

        /// <summary>
        /// One list: the scroll view (viewport with the mask, content with the PairManager), the
        /// top and bottom markers at the viewport's edges, and the first tile ModelsScroll hides.
        /// </summary>
        static ModelsScroll List(GameObject page, string name, ModelsScroll.Types type, PairUI pair)
        {
            var list = Obj(name, page);
            Size(list, 1080, 1500, 0, -60);
            // The viewport and the content hang from the list's top edge (pivot at the top), as the rows hang from the content's.
            var viewport = Obj("Viewport", list);
            Size(viewport, 1080, 1500, 0, 750).pivot = new Vector2(0.5f, 1);
            Add<Image>(viewport);
            Add<MyUIMask>(viewport);
            var content = Obj("Content", viewport);
            var contentRect = Size(content, 1080, 0);
            contentRect.pivot = new Vector2(0.5f, 1);
            var grid = Add<VerticalLayoutGroup>(content, ("spacing", 20f));
            var manager = Add<PairManager>(content, ("_prefabPair", pair), ("grid", grid));
            var scroll = Add<ScrollRect>(list, ("content", contentRect));
            scroll.onValueChanged.AddListener(manager.OnScroll);
            var topMark = Obj("Top", list);
            Size(topMark, 0, 0, 0, 750);
            var bottomMark = Obj("Bottom", list);
            Size(bottomMark, 0, 0, 0, -750);
            var firstTile = Add<ModelUI>(Obj("FirstTile", list));
            return Add<ModelsScroll>(list, ("m_scroll", scroll), ("m_top", topMark.transform), ("m_bottom", bottomMark.transform),
                ("m_pairManager", manager), ("m_firstModelUi", firstTile), ("m_type", type));
        }

        /// <summary>The row prefab: two tiles and the row's top, centre and bottom markers.</summary>
        static PairUI PairPrefab()
        {
            var pair = Prefabs.NewAsset("Pair");
            var rect = Size(pair, 1080, 520);
            var top = Obj("Top", pair);
            var center = Obj("Center", pair);
            Size(center, 0, 0, 0, -260);
            var bottom = Obj("Bottom", pair);
            Size(bottom, 0, 0, 0, -520);
            Add<ScaleWithParentWidth>(pair, ("auto", true));
            return Add<PairUI>(pair, ("models", new[] { Tile(pair, "Left", -270), Tile(pair, "Right", 270) }),
                ("top", top.transform), ("center", center.transform), ("bottom", bottom.transform), ("rect", rect));
        }

        /// <summary>A library tile: its button opens the picture (ModelUI.LoadLevel).</summary>
        static ModelUI Tile(GameObject pair, string name, float x)
        {
            var tile = Obj(name, pair);
            Size(tile, 520, 520, x, -260);
            Add<Image>(tile);
            var button = Add<AudioButton>(tile);
            var preview = Add<RawImage>(Obj("Preview", tile));
            var waiter = Obj("Waiter", tile);
            Add<WaitAnimate>(waiter, ("image", Add<Image>(waiter)));
            var premium = Obj("Premium", tile, false);
            Add<Image>(premium);
            var completed = Obj("Completed", tile, false);
            Add<Image>(completed);
            var model = Add<ModelUI>(tile, ("_button", button), ("rawImage", preview), ("_waiter", waiter), ("_premium", premium), ("_completed", completed));
            Wiring.AddPersistent(button.onClick, model, "LoadLevel");
            return model;
        }

        /// <summary>The More page: the three setting toggles (the completed one with its switch) and the help buttons.</summary>
        static void More(GameObject more, RectTransform limit)
        {
            Add<MaxLimitWidthRectTransform>(more, ("limitTransform", limit));
            Toggle Setting(string name, LocalizeKeys label, float y)
            {
                var go = Obj(name, more);
                Size(go, 1000, 120, 0, y);
                Text("Label", go.transform, 1000, 120, 0, 0, label);
                return Add<Toggle>(go);
            }
            var hide = Setting("HideCompleted", LocalizeKeys.more_options_show_puzzles, 600);
            var sw = Obj("Switch", hide.gameObject);
            var switchToggle = Add<SwitchToggle>(sw, ("m_on", Add<Image>(Obj("On", sw)).gameObject), ("m_off", Add<Image>(Obj("Off", sw)).gameObject));
            Wiring.AddPersistent(hide.onValueChanged, switchToggle, "OnToggle");
            var manager = Add<MoreSettingsManager>(more, ("showCompletedToggle", hide), ("soundToggle", Setting("Sound", LocalizeKeys.more_options_sounds, 460)),
                ("musicToggle", Setting("Music", LocalizeKeys.more_options_music, 320)), ("switchToggle", switchToggle));
            float y = 160;
            foreach (var (name, label, method) in new[] { ("HowToPlay", "How to play", "Help_HowToPlay"), ("Support", "Support", "Help_Support"),
                ("Share", "Share the app", "Help_ShareApp"), ("Restore", "Restore purchases", "Help_RestorePurchases"),
                ("Terms", "Terms of use", "Help_EULA"), ("Privacy", "Privacy policy", "Help_PrivacyPolicy"), ("ClearCache", "Clear cache", "ClearCash") })
            {
                var go = Obj(name, more);
                Size(go, 1000, 120, 0, y);
                y -= 140;
                Add<Image>(go);
                Label(go, "Label", label);
                Wiring.AddPersistent(Add<AudioButton>(go).onClick, manager, method);
            }
        }
    }
}
