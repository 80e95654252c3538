/*
 * Typed and collection helpers over Unity PlayerPrefs. Bools, lists and dictionaries are all
 * stored as single strings. Lists are joined with a newline after each item. Dictionaries are
 * written as "key=value" lines. The matching getters split these strings again, so a pair of calls
 * round-trips data only when items avoid newlines and '='.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerPrefsWrapper
{
  static string s_listSeparator = "\n";

  public static bool Exists(string key)
  {
      return PlayerPrefs.HasKey(key);
  }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        // Bools are stored as "1" or "0" strings, not ints. Any other stored text reads as false.
        return PlayerPrefs.GetString(key, defaultValue ? "1" : "0") == "1";
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetString(key, value ? "1" : "0");
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static List<string> GetStringList(string key)
    {
        string str = GetString(key, string.Empty);
        if (string.IsNullOrEmpty(str))
        {
          return new List<string>();
        }

        // Because empty entries are removed, ["a", "", "b"] reads back as ["a", "b"].
        return (str.Split(new string[] { s_listSeparator }, System.StringSplitOptions.RemoveEmptyEntries)).ToList();
    }

    public static void SetStringList(string key, List<string> list)
    {
        // A null list leaves the stored value unchanged rather than clearing it.
        if (list != null)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            foreach (string value in list)
            {
                stringBuilder.Append(value).Append(s_listSeparator);
            }

            SetString(key, stringBuilder.ToString());
        }
    }

    public static Dictionary<string, string> GetStringDictionary(string key)
    {
      string str = GetString(key, string.Empty);
      if (string.IsNullOrEmpty(str))
      {
        return new Dictionary<string, string>();
      }

      string[] strs = str.Split(new string[] { s_listSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
      Dictionary<string, string> dict = new Dictionary<string, string>();
      foreach(string s in strs)
      {
        // "a=b=c" splits into three parts and "a=" into one part, so both lines are skipped.
        string[] splitted = s.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (splitted.Length != 2)
        {
          continue;
        }

        // A key repeated in the stored text makes Add throw.
        dict.Add(splitted[0], splitted[1]);
      }

      return dict;
    }

    public static void SetStringDictionary(string key, Dictionary<string, string> dict)
    {
        if (dict != null)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, string> kv in dict)
            {
                stringBuilder.Append(kv.Key).Append('=').Append(kv.Value).Append(s_listSeparator);
            }

            SetString(key, stringBuilder.ToString());
        }
    }

    public static void Clear()
    {
        // This removes every PlayerPrefs key, including keys not written through this class.
        PlayerPrefs.DeleteAll();
    }

    public static void Delete(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
}
