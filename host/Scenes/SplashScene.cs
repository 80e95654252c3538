using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>The splash scene: a canvas with the logo, title and subtitle over a background, faded by SplashScreenLoader.</summary>
    public static class SplashScene
    {
        public static void Build()
        {
            var canvas = Obj("SplashCanvas");
            Add<Canvas>(canvas);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            var bg = Add<Image>(Obj("Background", canvas));
            var logo = Add<Image>(Obj("Logo", canvas));
            var title = Add<Text>(Obj("Title", canvas), ("text", "Colour by Numbers"));
            var subtitle = Add<Text>(Obj("Subtitle", canvas), ("text", "Loading"));
            Add<SplashScreenLoader>(canvas, ("logo", logo), ("title", title), ("subtitle", subtitle), ("bg", bg), ("destroyCanvas", canvas));
        }
    }
}
