/*
 * Platform and device checks read from Application.platform and SystemInfo on each access, with no
 * caching. IsIphone requires iOS and an "iPhone" model prefix, and LessIphoneX builds on it before
 * parsing the model number. AppInBackground is a plain settable flag.
 */
using System;
using UnityEngine;

public static class DeviceTools
{
    public static bool IsIos => Application.platform == RuntimePlatform.IPhonePlayer;

    public static bool IsAndroid => Application.platform == RuntimePlatform.Android;

    /// <summary>
    /// The "iPhone" prefix check lets LessIphoneX cut six characters safely: "iPhone9,1" leaves
    /// "9,1", parsed as 9.1, so true; "iPhone10,3" gives 10.3, so false.
    /// </summary>
    public static bool IsIphone => IsIos && SystemInfo.deviceModel.StartsWith("iPhone");

    /// <summary>
    /// Models before the iPhone X (iPhone10,3 and iPhone10,6); iPhone10,1/2/4/5 are the 8 and 8 Plus.
    /// </summary>
    public static bool LessIphoneX => IsIphone && Version.TryParse(SystemInfo.deviceModel.Substring(6).Replace(',', '.'), out var model)
        && (model.Major < 10 || model.Major == 10 && model.Minor != 3 && model.Minor != 6);

    public static bool AppInBackground { get; set; }

    public static void UpdateActivityIndicatorStyle()
    {
        StandIn.Device.Show("activity indicator", "style updated");
    }
}
