/*
 * Analytics calls reduced to log lines through DDebug.Log. SendEvent prints the token and, when
 * parameters are given, key=value pairs joined by commas. StartAplication derives the start source
 * from the two notification flags. ScreenStatistics remembers the last page so that
 * OnUpdateActiveScene can print it alongside SceneTools.ActiveScene.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Analytics: events and screens are printed, the analytics service is not rebuilt.
/// </summary>
public static class EventManager
{
    public static bool OpenFromPushNotification;
    public static bool OpenFromLocalNotification;

    public static void SendEvent(EventToken token, Dictionary<string, string> parameters = null)
    {
        DDebug.Log("Event " + token + (parameters == null ? string.Empty : " " + string.Join(", ", parameters.Select(pair => pair.Key + "=" + pair.Value))));
    }

    public static void StartAplication()
    {
        // A push notification wins over a local one when both flags are set; with neither set, the
        // line is "Event app_start source=icon".
        var source = OpenFromPushNotification ? "push" : OpenFromLocalNotification ? "local_push" : "icon";
        SendEvent(EventToken.app_start, new Dictionary<string, string> { { "source", source } });
    }

    public static class ScreenStatistics
    {
        public enum Screen
        {
            premium_get,
            premium_picture
        }

        private static int m_page;

        public static void SetActiveScreen(Screen screen)
        {
            DDebug.Log("Screen " + screen);
        }

        public static void SetActivePage(int page)
        {
            m_page = page;
            DDebug.Log("Screen page " + page);
        }

        public static void OnUpdateActiveScene()
        {
            DDebug.Log("Screen " + SceneTools.ActiveScene + " page " + m_page);
        }
    }
}
