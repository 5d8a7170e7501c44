using UnityEngine;

/// <summary>
/// The on-screen keyboard: one entry at a time, opened with a text and a placeholder, finished
/// when the player is done typing.
/// </summary>
public static class Keyboard
{
    private static TouchScreenKeyboard _keyboard = null;

    public static void OpenKeyboard(string text, string placeholder)
    {
        _keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, false, false, false, placeholder);
    }

    /// <summary>
    /// True once the open entry is finished. Longer texts than maxLength are let through: the
    /// player name shortens them itself.
    /// </summary>
    public static bool ProcessKeyboard(int maxLength)
    {
        return null != _keyboard && _keyboard.done;
    }

    public static string GetText()
    {
        return _keyboard.text;
    }

    public static void CloseKeyboard()
    {
        _keyboard = null;
    }
}
