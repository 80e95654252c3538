/*
 * Holds localized strings per locale, built either from a ready dictionary or from a JSON object
 * whose "localization" member maps locale codes to key/text objects. The indexer resolves a key
 * against the LocalizationManager's current locale and then its default locale, using
 * GetSupportedLocal to fall back from specific locale codes to shorter ones. Found text goes
 * through PostProcessTranslate, and Arabic text is reshaped there. Keys with no text anywhere
 * return a few built-in English strings, or the key itself.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

[Serializable]
public class LockitInfo
{
    private static string jsonLoad;
    /// <summary>
    /// Stores the caller's dictionary as the lookup table; no entries are changed or checked.
    /// </summary>
    public LockitInfo(Dictionary<string, Dictionary<string, string>> dict)
    {
        m_dict = dict;
    }

    //convert json
    public LockitInfo(string json)
    {
        // Expects the root to be a JSON object with a "localization" object; any other shape makes
        // a cast or the key lookup throw.
        var root = (Dictionary<string, object>)Json.Deserialize(json);
        var localObj = (Dictionary<string, object>)root["localization"];

        m_dict = new Dictionary<string, Dictionary<string, string>>();
        foreach (var localeEntry in localObj)
        {
            // A locale already added is skipped, so the first entry for a code wins.
            if (m_dict.ContainsKey(localeEntry.Key))
            {
                continue;
            }

            var newLocalObj = localeEntry.Value as Dictionary<string, object>;
            Dictionary<string, string> texts =
                new Dictionary<string, string>();
            foreach (var deepKey in newLocalObj)
            {
                // Non-string JSON values become null through the "as" cast; the indexer then
                // treats those keys as having no text.
                texts.Add(deepKey.Key, deepKey.Value as string);
            }
            m_dict.Add(localeEntry.Key, texts);
        }
    }

    public string this[string key]
    {
        get
        {
            // Current locale first, then default locale; the second lookup runs only when the
            // first finds no non-empty text for this key.
            var locale = GetSupportedLocal(LocalizationManager.Instance.CurrentLocale, key);
            if (string.IsNullOrEmpty(locale))
            {
                locale = GetSupportedLocal(LocalizationManager.Instance.DefaultLocale, key);
            }
            if (null != locale && m_dict.ContainsKey(locale) && m_dict[locale].ContainsKey(key) && !string.IsNullOrEmpty(m_dict[locale][key]))
            {
                return PostProcessTranslate(m_dict[locale][key], locale);
            }
            
            // These built-in English strings are used only when no locale in the table has text
            // for the key; the {0} placeholders are kept for later formatting.
            if (key == LocalizeKeys.fr_trial1.ToString())
            {
                return "Free trial";
            }
            else if (key == LocalizeKeys.most_popular.ToString())
            {
                return "Most popular";
            }
            else if (key == LocalizeKeys.month_percent.ToString())
            {
                return "Save {0}";
            }
            else if (key == LocalizeKeys.per_year.ToString())
            {
                return "{0}±per year";
            }
            else if (key == LocalizeKeys.per_month.ToString())
            {
                return "{0}±per month";
            }
            else if (key == LocalizeKeys.per_week.ToString())
            {
                return "{0}±per week";
            }
            else if (key == LocalizeKeys.three_d_free_then.ToString())
            {
                return "3 days free,±then {0}/week";
            }
            
            // Returning the key itself means a missing translation shows as the key name rather
            // than failing.
            return key;
        }
    }

    /// <summary>
    /// Normalizes underscores to hyphens, then drops trailing subtags one at a time, returning the
    /// first code whose table has non-empty text for the key. For example, "zh_Hans_CN" tries
    /// "zh-Hans-CN", then "zh-Hans", then "zh".
    /// </summary>
    private string GetSupportedLocal(string local, string forKey) 
    {
        local = local.Replace("_", "-");
        
        string[] parts = local.Split('-');
        
        for (int i = parts.Length; i >= 0; i-- )
        {
            var newLocal = string.Join("-", parts, 0, i);
            if (null != newLocal && m_dict.ContainsKey(newLocal) && m_dict[newLocal].ContainsKey(forKey) && !string.IsNullOrEmpty(m_dict[newLocal][forKey]))
            {
                return newLocal;
            }
        }
        
        return null;
    }

    private string CheckChinese(string local, string forKey)
    {
        if (local.StartsWith("zh-Hans"))
        {
            local = "zh-Hans";
        }
        if (null != local && m_dict.ContainsKey(local) && m_dict[local].ContainsKey(forKey) && !string.IsNullOrEmpty(m_dict[local][forKey]))
        {
            return local;
        }

        if (local.StartsWith("zh-Hant"))
        {
            local = "zh-Hant";
        }
        if (null != local && m_dict.ContainsKey(local) && m_dict[local].ContainsKey(forKey) && !string.IsNullOrEmpty(m_dict[local][forKey]))
        {
            return local;
        }
       

        return null;
    }

    private string PostProcessTranslate(string originVal, string local)
    {
        // Only the exact code "ar" is processed; other codes return the text unchanged.
        if (local == "ar")
        {
            string ss = originVal.Replace("[[[", string.Empty);
            ss = ss.Replace("]]]", string.Empty);
            // The fixer runs before the tag replacements, so those replacements work on the text
            // it produces.
            ss = ArabicSupport.ArabicFixer.Fix(ss, false, false);
            // After the fixer, bold and color markup comes out mirrored; these replacements turn
            // it back into Unity rich-text tags, swapping the opening and closing bold forms.
            ss = ss.Replace(">/b<", "<b>");
            ss = ss.Replace(">b<", "</b>");
            ss = System.Text.RegularExpressions.Regex.Replace(ss, @"\>color=(\#[0-9a-fA-f]+)\<", @"<color=$1>");
            ss = ss.Replace(">/color<", "</color>");
            // Restores the link prefix that comes out reversed.
            ss = ss.Replace("//:https", "https://");
            return ss;
        }
        return originVal;
    }

    public string Version { get; }

    private Dictionary<string, Dictionary<string, string>> m_dict;

    /// <summary>
    /// Maps a language code, with or without a region, to Unity's SystemLanguage; any code not
    /// listed maps to English.
    /// </summary>
    private SystemLanguage GetSystemLanguageFromISOCode(string lang)
    {
        switch (lang)
        {
            case "fr-CA":
            case "fr":
                return SystemLanguage.French;
            case "de-DE":
            case "de":
                return SystemLanguage.German;
            case "ru":
                return SystemLanguage.Russian;
            case "tr":
                return SystemLanguage.Turkish;
            case "it":
                return SystemLanguage.Italian;
            case "ja-JP":
            case "jp":
                return SystemLanguage.Japanese;
            case "ko":
                return SystemLanguage.Korean;
            case "pt":
                return SystemLanguage.Portuguese;
            case "es":
                return SystemLanguage.Spanish;
            case "vi":
                return SystemLanguage.Vietnamese;
            case "pl":
                return SystemLanguage.Polish;
            case "ar":
                return SystemLanguage.Arabic;
            default:
                return SystemLanguage.English;
        }
        
    }
}
