// Stand-in replacement for the outside locale plugin: reads the locale from the current culture.
using System;
using System.Globalization;

/// <summary>
/// The device's locale, read from CultureInfo.CurrentCulture; a culture without a region (such as
/// the invariant one) reads as en_US.
/// </summary>
public static class PreciseLocale
{
    private static bool IsInvariant => CultureInfo.CurrentCulture.Name == string.Empty;

    /// <summary>
    /// Null when the culture has no region, as with the invariant culture.
    /// </summary>
    private static RegionInfo Region
    {
        get
        {
            try
            {
                return new RegionInfo(CultureInfo.CurrentCulture.Name);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }

    public static string GetLanguageID()
    {
        return GetLanguage() + "_" + GetRegion();
    }

    public static string GetLanguage()
    {
        return IsInvariant ? "en" : CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
    }

    public static string GetRegion()
    {
        return Region?.TwoLetterISORegionName ?? "US";
    }

    public static string GetCurrencyCode()
    {
        return Region?.ISOCurrencySymbol ?? "USD";
    }

    public static string GetCurrencySymbol()
    {
        return Region?.CurrencySymbol ?? "$";
    }
}
