using UnityEngine;

/// <summary>
/// Language screen: each button is named after a language of the table and sets it. Also the
/// helpers that check a language and give its font style.
/// </summary>
public class ScreenLanguage : ScreenBase
{
    private static readonly string[] Languages = { "English", "French" };
    private static readonly string[] RightToLeft = { "Arabic", "Hebrew" };

    /// <summary>
    /// A language of the table, else English.
    /// </summary>
    public static string ValidateLanguage(string language)
    {
        return System.Array.IndexOf(Languages, language) >= 0 ? language : Languages[0];
    }

    /// <summary>
    /// Right-to-left scripts have no bold face; the others are set bold.
    /// </summary>
    public static FontStyle LanguageFontStyle(string language)
    {
        return System.Array.IndexOf(RightToLeft, language) >= 0 ? FontStyle.Normal : FontStyle.Bold;
    }

    private void ActionSelect(GameObject source)
    {
        Localization.language = source.name;
        PlayerPrefs.SetString("Language", source.name);
        TransitionBackward();
    }
}
