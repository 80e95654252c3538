/*
 * Describes one catalogue image, built either from a bare key or from a parsed dictionary of
 * fields. Its async methods pass Key and one stored path to DataManager.Instance to fetch or
 * preload the asset bundle, the numbers model, the preview and the screenshot. Asset bundle
 * requests use Url, which reads m_bundleAndroid. Equality and hashing depend only on Key.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[Serializable]
public class ImageInfo
{
    /// <summary>
    /// Key and Name both become key, all four stored paths are set to key, the image always counts
    /// as published, and OriginAccessStatus keeps the starting status.
    /// </summary>
    public ImageInfo(string key, long modifyTime, AccessStatus status = AccessStatus.Free, bool isFullscreen = false)
    {
        Key = Name = key;
        ModifyTime = modifyTime;
        IsPublished = true;

        AccessStatus = OriginAccessStatus = status;
        m_previewUrl = m_bundleIos = m_bundleAndroid = m_numbersFile = key;
        IsFullscreen = isFullscreen;
    }

    /// <summary>
    /// A missing field gives null, or long.MinValue for "date", which puts it last after
    /// ImagesInfo.Sort. "date" must hold a boxed long and the path fields strings, or the casts
    /// throw. IsPublished needs a non-empty "numbersfile" and "publish" true, so publish true with
    /// an empty numbersfile gives false.
    /// </summary>
    public ImageInfo(Dictionary<string, object> dict)
    {
        Key = !dict.ContainsKey("key") ? null : dict["key"].ToString();
        Name = !dict.ContainsKey("name") ? null : dict["name"].ToString();
        ModifyTime = !dict.ContainsKey("date") ? long.MinValue : (long)dict["date"];
        m_bundleIos = !dict.ContainsKey("ios") ? null : (string)dict["ios"];
        m_bundleAndroid = !dict.ContainsKey("android") ? null : (string)dict["android"];
        m_previewUrl = !dict.ContainsKey("preview") ? null : (string)dict["preview"];
        m_numbersFile = !dict.ContainsKey("numbersfile") ? null : (string)dict["numbersfile"];
        IsPublished = !string.IsNullOrEmpty(m_numbersFile) && dict.ContainsKey("publish") && (bool)dict["publish"];

        IsFullscreen = GetBool(dict, "fs");

        // OriginAccessStatus has no setter, so it keeps the catalogue value while AccessStatus may
        // be changed later.
        AccessStatus = OriginAccessStatus = GetBool(dict, "premium") ? AccessStatus.Premium : AccessStatus.Free;
    }

    [SerializeField]
    private string m_bundleIos = string.Empty;
    [SerializeField]
    private string m_bundleAndroid = string.Empty;
    [SerializeField]
    private string m_previewUrl = string.Empty;
    [SerializeField]
    private string m_numbersFile = string.Empty;
    /// <summary>
    /// Set while SaveNewPreview runs, so later saves on this image wait their turn.
    /// </summary>
    private bool m_isPreviewSaving;
    private bool m_loading;

    public string Name { get; }
    public bool IsPublished { get; }
    public string Key { get; }

    public bool IsFullscreen { get; set; }
    public long ModifyTime { get; set; }

    public AccessStatus AccessStatus { get; set; }
    public AccessStatus OriginAccessStatus { get; }

    private string Url => m_bundleAndroid;

    /// <summary>
    /// Equals and GetHashCode both need a non-null Key; a dictionary without "key" leaves it null.
    /// </summary>
    public override bool Equals(object obj)
    {
        var other = obj as ImageInfo;
        return other != null && Key.Equals(other.Key);
    }

    public override int GetHashCode()
    {
        return Key.GetHashCode();
    }

    public override string ToString()
    {
        return $"[ImageInfo: Id={Key}, Url={Url}]";
    }

    /// <summary>
    /// Accepts a real bool or the exact string "true"; "True", "1" or any other type give false.
    /// </summary>
    private bool GetBool(Dictionary<string, object> dict, string key)
    {
        if (dict == null || !dict.ContainsKey(key))
        {
            return false;
        }

        if (dict[key] is bool)
        {
            return (bool)dict[key];
        }

        var value = dict[key] as string;
        return !string.IsNullOrEmpty(value) && value == "true";
    }

    public async Task<AssetBundle> GetAssetBundle()
    {
        return await DataManager.Instance.GetAssetImage(Key, Url);
    }

    public async Task PreloadAssetBundle()
    {
        await DataManager.Instance.PreloadAssetImage(Key, Url);
    }

    public async Task<NumbersModel> GetNumbersModel()
    {
        return await DataManager.Instance.GetNumberModel(Key, m_numbersFile);
    }

    public async Task PreloadNumbersModel()
    {
        await DataManager.Instance.PreloadNumberModel(Key, m_numbersFile);
    }

    public async Task<bool> SaveNewPreview(Texture2D tex)
    {
        // Waits until no other save on this image is running, then claims the flag until its own
        // save returns.
        await Awaiters.Until(() => !m_isPreviewSaving);
        m_isPreviewSaving = true;
        bool status = await DataManager.Instance.SaveImagePreview(Key, tex);
        m_isPreviewSaving = false;

        return status;
    }

    /// <summary>
    /// Retries every 0.15 seconds with no attempt limit, so it returns only once a non-empty array
    /// arrives.
    /// </summary>
    public async Task<byte[]> GetPreviewBytes()
    {
        byte[] bytes = null;

        while (bytes == null || bytes.Length == 0)
        {
            bytes = await DataManager.Instance.GetImagePreviewBytes(Key, m_previewUrl);
            if (bytes == null || bytes.Length == 0)
            {
                await Awaiters.Seconds(0.15f);
            }
        }

        return bytes;
    }

    public async Task<byte[]> GetScreenshotBytes()
    {
        return await DataManager.Instance.GetScreenshotBytes(Key);
    }

    public void SetRawImageUV(RawImage rawImage)
    {
        // The rect is chosen from GameConfig by IsFullscreen.
        rawImage.uvRect = IsFullscreen ? GameConfig.Instance.FullscreenImageRect : GameConfig.Instance.NoFullscreenImageRect;
    }
}
