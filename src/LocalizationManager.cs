using System.Collections.Generic;
using Serialization;
using UnityEngine;

public class LocalizationManager
{
    public static LocalizationManager Instance { get; } = new LocalizationManager();

    /// <summary>
    /// Until a lockit loads, texts come from LockitInfo's own fallbacks.
    /// </summary>
    private LockitInfo m_lockit = new LockitInfo(new Dictionary<string, Dictionary<string, string>>());
    private LocalizeKeys? m_congratz;

    public bool Initialized { get; private set; }

    public string DefaultLocale => "en";

    public string CurrentLocale
    {
        get
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French: return "fr";
                case SystemLanguage.German: return "de";
                case SystemLanguage.Russian: return "ru";
                case SystemLanguage.Turkish: return "tr";
                case SystemLanguage.Italian: return "it";
                case SystemLanguage.Japanese: return "ja";
                case SystemLanguage.Korean: return "ko";
                case SystemLanguage.Portuguese: return "pt";
                case SystemLanguage.Spanish: return "es";
                case SystemLanguage.Vietnamese: return "vi";
                case SystemLanguage.Polish: return "pl";
                case SystemLanguage.Arabic: return "ar";
                default: return DefaultLocale;
            }
        }
    }

    /// <summary>
    /// A newer lockit fresh from the server is saved locally and its version recorded; when it can't
    /// be had, the saved copy is shown and the version stays, so that it is asked for again.
    /// </summary>
    public async void Init()
    {
        var lockit = DataManager.Instance.IsNeedUpdateLocalization && GameConfig.Instance.ServerEnable
            ? await Object.FindObjectOfType<ServerConnector>().GetLockit() : null;
        if (lockit != null)
        {
            await Serializer.SaveToFileAsync(AppPathsConfig.DownloadsPath + AppPathsConfig.LockitFile, lockit);
            AppData.VersionLocalization = DataManager.Instance.VersionLocalization;
        }
        m_lockit = lockit ?? await DataManager.Instance.GetLockit(false) ?? m_lockit;
        Initialized = true;
    }

    public string GetString(LocalizeKeys key)
    {
        return m_lockit[key.ToString()];
    }

    /// <summary>
    /// One of the congratz texts, kept until renewed.
    /// </summary>
    public string GetCongratzString(bool renew = false)
    {
        if (renew || m_congratz == null)
        {
            m_congratz = LocalizeKeys.congratz_awesome + Random.Range(0, LocalizeKeys.congratz_nice_work - LocalizeKeys.congratz_awesome + 1);
        }
        return GetString(m_congratz.Value);
    }
}
