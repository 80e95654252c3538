/*
 * Logs locale details from System.Globalization when the component starts, or on demand from its
 * context menu. It first logs the current region's properties. It then compares that region with
 * one built from the en-AU culture. Finally it logs the same thirteen properties for four cultures
 * in turn: current, current UI, installed UI and invariant. The method reads only static
 * globalization state and keeps no fields, so it can be run any number of times.
 */
using UnityEngine;
using System.Globalization;

 
public class Subscriptions : MonoBehaviour
{

    private void Start()
    {
        LogRegionAndCultures();
    }

    /// <summary>
    /// The ContextMenu attribute lets the same dump be run from the component's menu in the Unity
    /// editor without restarting the scene.
    /// </summary>
    [ContextMenu("aaa")]
    void LogRegionAndCultures()
    {
        DDebug.Log("RegionInfo there");
        // If CurrentRegion comes back null, an AU region stands in, so the property reads below
        // always have an instance to use.
        RegionInfo region = RegionInfo.CurrentRegion != null ? RegionInfo.CurrentRegion : new RegionInfo("AU");

        DDebug.Log("   Name:                         " + region.Name);
        DDebug.Log("   DisplayName:                  " + region.DisplayName);
        DDebug.Log("   EnglishName:                  " + region.EnglishName);
        DDebug.Log("   IsMetric:                     " + region.IsMetric);
        DDebug.Log("   ThreeLetterISORegionName:     " + region.ThreeLetterISORegionName);
        DDebug.Log("   ThreeLetterWindowsRegionName: " + region.ThreeLetterWindowsRegionName);
        DDebug.Log("   TwoLetterISORegionName:       " + region.TwoLetterISORegionName);
        DDebug.Log("   CurrencySymbol:               " + region.CurrencySymbol);
        DDebug.Log("   ISOCurrencySymbol:            " + region.ISOCurrencySymbol);
        // An empty entry separates the region block from the comparison and culture blocks in the
        // log.
        DDebug.Log(string.Empty);

        // The comparison region comes from the numeric LCID of en-AU rather than its name. Passing
        // false for useUserOverride means user-customised regional settings are not applied to
        // that culture.
        RegionInfo globalizationRegion = new RegionInfo(new CultureInfo("en-AU", false).LCID);
        // RegionInfo.Equals compares the regions' names, so this reports equal only when the
        // current region resolves to the same region as en-AU. For example, when CurrentRegion is
        // null, the AU fallback makes the two instances compare equal.
        if (region.Equals(globalizationRegion))
        {
            DDebug.Log("The two RegionInfo instances are equal.");

        }
        else
        {
            DDebug.Log("The two RegionInfo instances are NOT equal.");

        }


         
        // The same thirteen properties are logged in the same order for each culture, so the four
        // blocks line up when read side by side.
        CultureInfo culture = CultureInfo.CurrentCulture;

        DDebug.Log("CurrentCulture =>");
        DDebug.Log("   Name:                           " + culture.Name);
        DDebug.Log("   DisplayName:                    " + culture.DisplayName);
        DDebug.Log("   EnglishName:                    " + culture.EnglishName);
        DDebug.Log("   NativeName:                     " + culture.NativeName);
        DDebug.Log("   ThreeLetterISOLanguageName:     " + culture.ThreeLetterISOLanguageName);
        DDebug.Log("   ThreeLetterWindowsLanguageName: " + culture.ThreeLetterWindowsLanguageName);
        DDebug.Log("   TwoLetterISOLanguageName:       " + culture.TwoLetterISOLanguageName);
        DDebug.Log("   IsNeutralCulture:               " + culture.IsNeutralCulture);
        DDebug.Log("   IsReadOnly:                     " + culture.IsReadOnly);
        DDebug.Log("   NumberFormat.CurrencySymbol:    " + culture.NumberFormat.CurrencySymbol);
        // This concatenates the TextInfo object itself, so the line shows whatever its ToString
        // produces. The CultureName line below gives the bare name.
        DDebug.Log("   TextInfo:                       " + culture.TextInfo);
        DDebug.Log("   TextInfo.CultureName:           " + culture.TextInfo.CultureName);
        DDebug.Log("   TextInfo.ANSICodePage:          " + culture.TextInfo.ANSICodePage);

        // The culture variable is reused for each source. Each block therefore reflects whatever
        // that static property returns at this moment, and a culture change while the method runs
        // would show up in later blocks only.
        culture = CultureInfo.CurrentUICulture;

        DDebug.Log("CurrentUICulture =>");
        DDebug.Log("   Name:                           " + culture.Name);
        DDebug.Log("   DisplayName:                    " + culture.DisplayName);
        DDebug.Log("   EnglishName:                    " + culture.EnglishName);
        DDebug.Log("   NativeName:                     " + culture.NativeName);
        DDebug.Log("   ThreeLetterISOLanguageName:     " + culture.ThreeLetterISOLanguageName);
        DDebug.Log("   ThreeLetterWindowsLanguageName: " + culture.ThreeLetterWindowsLanguageName);
        DDebug.Log("   TwoLetterISOLanguageName:       " + culture.TwoLetterISOLanguageName);
        DDebug.Log("   IsNeutralCulture:               " + culture.IsNeutralCulture);
        DDebug.Log("   IsReadOnly:                     " + culture.IsReadOnly);
        DDebug.Log("   NumberFormat.CurrencySymbol:    " + culture.NumberFormat.CurrencySymbol);
        DDebug.Log("   TextInfo:                       " + culture.TextInfo);
        DDebug.Log("   TextInfo.CultureName:           " + culture.TextInfo.CultureName);
        DDebug.Log("   TextInfo.ANSICodePage:          " + culture.TextInfo.ANSICodePage);


        culture = CultureInfo.InstalledUICulture;

        DDebug.Log("InstalledUICulture =>");
        DDebug.Log("   Name:                           " + culture.Name);
        DDebug.Log("   DisplayName:                    " + culture.DisplayName);
        DDebug.Log("   EnglishName:                    " + culture.EnglishName);
        DDebug.Log("   NativeName:                     " + culture.NativeName);
        DDebug.Log("   ThreeLetterISOLanguageName:     " + culture.ThreeLetterISOLanguageName);
        DDebug.Log("   ThreeLetterWindowsLanguageName: " + culture.ThreeLetterWindowsLanguageName);
        DDebug.Log("   TwoLetterISOLanguageName:       " + culture.TwoLetterISOLanguageName);
        DDebug.Log("   IsNeutralCulture:               " + culture.IsNeutralCulture);
        DDebug.Log("   IsReadOnly:                     " + culture.IsReadOnly);
        DDebug.Log("   NumberFormat.CurrencySymbol:    " + culture.NumberFormat.CurrencySymbol);
        DDebug.Log("   TextInfo:                       " + culture.TextInfo);
        DDebug.Log("   TextInfo.CultureName:           " + culture.TextInfo.CultureName);
        DDebug.Log("   TextInfo.ANSICodePage:          " + culture.TextInfo.ANSICodePage);


        // The invariant culture is not tied to any language or region, so it gives a fixed
        // baseline to compare the other three blocks against.
        culture = CultureInfo.InvariantCulture;

        DDebug.Log("InvariantCulture =>");
        DDebug.Log("   Name:                           " + culture.Name);
        DDebug.Log("   DisplayName:                    " + culture.DisplayName);
        DDebug.Log("   EnglishName:                    " + culture.EnglishName);
        DDebug.Log("   NativeName:                     " + culture.NativeName);
        DDebug.Log("   ThreeLetterISOLanguageName:     " + culture.ThreeLetterISOLanguageName);
        DDebug.Log("   ThreeLetterWindowsLanguageName: " + culture.ThreeLetterWindowsLanguageName);
        DDebug.Log("   TwoLetterISOLanguageName:       " + culture.TwoLetterISOLanguageName);
        DDebug.Log("   IsNeutralCulture:               " + culture.IsNeutralCulture);
        DDebug.Log("   IsReadOnly:                     " + culture.IsReadOnly);
        DDebug.Log("   NumberFormat.CurrencySymbol:    " + culture.NumberFormat.CurrencySymbol);
        DDebug.Log("   TextInfo:                       " + culture.TextInfo);
        DDebug.Log("   TextInfo.CultureName:           " + culture.TextInfo.CultureName);
        DDebug.Log("   TextInfo.ANSICodePage:          " + culture.TextInfo.ANSICodePage);
    }


}
