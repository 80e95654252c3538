/*
 * Holds localization and image version numbers, seeded from AppData or read from a server object's
 * versions entry.
 */
using System.Collections.Generic;

public class VersionsInfo
{
    public VersionsInfo()
    {
        Localization = AppData.VersionLocalization;
        Images = AppData.VersionImages;
        IsUpdated = false;
    }

    /// <summary>
    /// The numbers stay 0 here when the object is rejected.
    /// </summary>
    public VersionsInfo(Dictionary<string, object> serObj)
    {
        UpdateInfo(serObj);
    }

    public int Localization { get; private set; }

    public int Images { get; private set; }

    public bool IsUpdated { get; private set; }

    public void UpdateInfo(Dictionary<string, object> serObj)
    {
        // This is reset first, so a rejected object leaves it false while earlier numbers remain.
        IsUpdated = false;

        if (serObj == null || !serObj.ContainsKey("versions"))
        {
            return;
        }

        Dictionary<string, object> json = serObj["versions"] as Dictionary<string, object>;
        if (json == null)
        {
            return;
        }

        // A missing key gives -1; the casts expect an integer boxed as long.
        Localization = json.ContainsKey("localization") ? (int)(long)json["localization"] : -1;
        Images = json.ContainsKey("images") ? (int)(long)json["images"] : -1;
        IsUpdated = true;
    }
}
