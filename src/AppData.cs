/*
 * Each property reads or writes one named PlayerPrefs entry on every access, so nothing is cached
 * and values survive restarts. Most go through PlayerPrefsWrapper, while SecondsInGame uses
 * PlayerPrefs directly. Init must run once per launch: it bumps the session counter and stamps the
 * first launch time only if none is stored yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The app's saved state, kept in PlayerPrefs.
/// </summary>
public static class AppData
{
    public static void Init()
    {
        // Only Init changes SessionId, since its setter is private; a stored 4 becomes 5 on this
        // launch.
        SessionId++;
        // Checked by key existence, so later launches never overwrite the first stamp, which is
        // kept as UTC ticks text.
        if (!PlayerPrefsWrapper.Exists("FirstLaunch"))
        {
            PlayerPrefsWrapper.SetString("FirstLaunch", DateTime.UtcNow.Ticks.ToString());
        }
    }

    public static float SecondsInGame
    {
        get => PlayerPrefs.GetFloat("SecondsInGame");
        set => PlayerPrefs.SetFloat("SecondsInGame", value);
    }

    public static int PictureCompletedCount
    {
        get => PlayerPrefsWrapper.GetInt("PictureCompletedCount");
        set => PlayerPrefsWrapper.SetInt("PictureCompletedCount", value);
    }

    public static int VersionImages
    {
        get => PlayerPrefsWrapper.GetInt("VersionImages");
        set => PlayerPrefsWrapper.SetInt("VersionImages", value);
    }

    public static int VersionLocalization
    {
        get => PlayerPrefsWrapper.GetInt("VersionLocalization");
        set => PlayerPrefsWrapper.SetInt("VersionLocalization", value);
    }

    public static Dictionary<string, long> EmbedImagesTimestamps
    {
        // Each get builds a new dictionary and parses every value with long.Parse, so a
        // non-numeric entry throws; changes to the returned dictionary are saved only by assigning
        // it back.
        get => PlayerPrefsWrapper.GetStringDictionary("EmbedImagesTimestamps").ToDictionary(pair => pair.Key, pair => long.Parse(pair.Value));
        set => PlayerPrefsWrapper.SetStringDictionary("EmbedImagesTimestamps", value.ToDictionary(pair => pair.Key, pair => pair.Value.ToString()));
    }

    public static string PrevHost
    {
        get => PlayerPrefsWrapper.GetString("PrevHost");
        set => PlayerPrefsWrapper.SetString("PrevHost", value);
    }

    public static int SessionId
    {
        get => PlayerPrefsWrapper.GetInt("SessionId");
        private set => PlayerPrefsWrapper.SetInt("SessionId", value);
    }

    /// <summary>
    /// UTC time of the first Init.
    /// </summary>
    public static DateTime FirstLaunch => new DateTime(long.Parse(PlayerPrefsWrapper.GetString("FirstLaunch", DateTime.UtcNow.Ticks.ToString())), DateTimeKind.Utc);

    public static bool WeekSecondsTracked
    {
        get => PlayerPrefsWrapper.GetBool("WeekSecondsTracked");
        set => PlayerPrefsWrapper.SetBool("WeekSecondsTracked", value);
    }

    public static bool HideCompleted
    {
        get => PlayerPrefsWrapper.GetBool("HideCompleted");
        set => PlayerPrefsWrapper.SetBool("HideCompleted", value);
    }

    public static bool TutorialCompleted
    {
        get => PlayerPrefsWrapper.GetBool("TutorialCompleted");
        set => PlayerPrefsWrapper.SetBool("TutorialCompleted", value);
    }

    public static bool IsFirstLaunchPremiumWindow
    {
        // Passes true as the fallback when nothing is stored, unlike the other flags here, which
        // pass none.
        get => PlayerPrefsWrapper.GetBool("IsFirstLaunchPremiumWindow", true);
        set => PlayerPrefsWrapper.SetBool("IsFirstLaunchPremiumWindow", value);
    }

    public static int ImpressionCount(string id)
    {
        // Counts and sent flags are stored per id under prefixed keys; for example, id "a" gives
        // "Impressions_a" and "ImpressionSend_a".
        return PlayerPrefsWrapper.GetInt("Impressions_" + id);
    }

    public static void SetImpressionCount(string id, int count)
    {
        PlayerPrefsWrapper.SetInt("Impressions_" + id, count);
    }

    public static bool ImpressionSend(string id)
    {
        return PlayerPrefsWrapper.GetBool("ImpressionSend_" + id);
    }

    public static void ImpressionSendSet(string id)
    {
        // Only ever stores true; nothing here clears the sent flag.
        PlayerPrefsWrapper.SetBool("ImpressionSend_" + id, true);
    }
}
