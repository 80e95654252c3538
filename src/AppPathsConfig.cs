/*
 * Holds local folder paths, data file names and server hosts in static properties, which stay null
 * until Init runs, so Init must be called before anything reads them. Init builds the paths from
 * Unity's persistent data and streaming assets locations, creates the three writable folders if
 * they are missing, then empties the temporary cache folder. SetHost swaps the active host and
 * keeps the previous one in AppData.
 */
using System.IO;
using UnityEngine;

public static class AppPathsConfig
{
    public const string TermsUrl = "https://studio.example/terms";
    public const string PrivacyUrl = "https://studio.example/privacy";

    public static string SavesPath { get; private set; }

    public static string SavedImagesPath { get; private set; }

    public static string DownloadsPath { get; private set; }

    public static string StreamingAssetsPath { get; private set; }

    public static string ImagesFile { get; private set; }

    public static string AccessesFile { get; private set; }

    public static string LockitFile { get; private set; }
    public static string LockitServerFile { get; private set; }

    public static string ApiUrlInfoFile { get; private set; }
    public static string ApiUrlInfoServer { get; private set; }

    public static string VersionsFile { get; private set; }
    public static string VersionsServer { get; private set; }

    public static string Host { get; private set; }

    public static string AnalyticsHost { get; private set; }

    public static void Init()
    {
        SavesPath = Application.persistentDataPath + "/Saves/";
        SavedImagesPath = Application.persistentDataPath + "/SavedImages/";
        // This is a writable folder under persistent data. It is separate from
        // StreamingAssetsPath, which points at the bundled assets location.
        DownloadsPath = Application.persistentDataPath + "/StreamingAssets/";
        // Each path ends with a slash, so file names such as ImagesFile can be appended without a
        // separator.
        StreamingAssetsPath = Application.streamingAssetsPath + "/";

        ApiUrlInfoServer = "servers";
        Host = "https://api.studio.example/";
        AnalyticsHost = "https://cdn.studio.example/goodplace/";

        ImagesFile = "images.bin";
        AccessesFile = "accesses.bin";
        LockitFile = "lockit.bin";
        LockitServerFile = "localization";

        ApiUrlInfoFile = "1.bin";

        VersionsFile = "ver.bin";
        VersionsServer = "versions";

        // Directory.CreateDirectory also creates any missing parent folders.
        if (!Directory.Exists(SavesPath))
        {
            Directory.CreateDirectory(SavesPath);
        }

        if (!Directory.Exists(SavedImagesPath))
        {
            Directory.CreateDirectory(SavedImagesPath);
        }

        if (!Directory.Exists(DownloadsPath))
        {
            Directory.CreateDirectory(DownloadsPath);
        }
        
        // The cache is cleared on every Init, so nothing in the temporary cache survives from one
        // run to the next.
        ClearCache();
    }

    public static void SetHost(string host)
    {
        // Only one previous host is kept. Two calls in a row leave PrevHost holding the middle
        // value.
        AppData.PrevHost = Host;
        Host = host;
    }

    static void ClearCache()
    {
        try
        {
            System.Text.StringBuilder res = new System.Text.StringBuilder();
            // Directory.GetFiles is not recursive, so subfolders of the cache and their contents
            // stay.
            string[] allPaths = Directory.GetFiles(Application.temporaryCachePath);
            foreach(var path in allPaths)
            {
                res.Append(path).Append("\n");
                File.Delete(path);
            }
            allPaths = Directory.GetFiles(Application.temporaryCachePath);
        }
        catch (System.Exception e)
        {
            DDebug.LogError($"ClearCacheError: {e.Message}");
        }
    }
}
