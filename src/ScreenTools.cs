using UnityEngine;

public static class ScreenTools
{
    public static float GetStatusBarHeight { get; private set; }

    public static float GetHomeIndicatorHeight { get; private set; }

    /// <summary>
    /// Reads the insets from the safe area, in screen pixels.
    /// </summary>
    public static void Init()
    {
        GetStatusBarHeight = Screen.height - Screen.safeArea.yMax;
        GetHomeIndicatorHeight = Screen.safeArea.yMin;
    }
}
