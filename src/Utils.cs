using System;
using System.Globalization;
using System.IO;

using Newtonsoft.Json;

using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Folder of the save files, ending in a separator so a file name can be appended.
    /// </summary>
    public static string dataPath
    {
        get { return Application.persistentDataPath + Path.DirectorySeparatorChar; }
    }

    /// <summary>
    /// Reads JSON through GameState.LoadText: the file under dataPath first, else the Resources
    /// asset. Gives the type's default when neither exists.
    /// </summary>
    public static T DeserializeFromTextFile<T>(string path)
    {
        string text = GameState.LoadText(path);

        if (text == null)
        {
            return default(T);
        }

        return JsonConvert.DeserializeObject<T>(text);
    }

    /// <summary>
    /// Moves current towards target at a speed that crosses the whole min..max range in duration
    /// seconds, and lands exactly on target.
    /// </summary>
    public static float MoveTowardsTarget(float current, float target, float min, float max, float duration)
    {
        float step = (max - min) * Time.unscaledDeltaTime / duration;

        if (Mathf.Abs(target - current) <= step)
        {
            return target;
        }

        return current + Mathf.Sign(target - current) * step;
    }

    /// <summary>
    /// Counts from origin to target in about duration seconds, at least one unit a frame, and
    /// lands exactly on target.
    /// </summary>
    public static int CountTowardsTarget(int current, int origin, int target, float duration)
    {
        if (current == target)
        {
            return target;
        }

        int direction = (target > current) ? 1 : -1;
        int step = Math.Max(1, (int)(Math.Abs(target - origin) * Time.unscaledDeltaTime / duration));
        int next = current + direction * step;

        if ((target - next) * direction < 0)
        {
            next = target;
        }

        return next;
    }

    /// <summary>
    /// Groups thousands, e.g. 1234567 gives "1,234,567".
    /// </summary>
    public static string FormatLargeInteger(int value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The distance with its unit when units is set: the short one ("m") or the long one.
    /// </summary>
    public static string FormatDistance(int distance, bool units, bool shortUnits)
    {
        string text = FormatLargeInteger(distance);

        if (units)
        {
            text += shortUnits ? Localization.Get("STR_METERS_SHORT") : " " + Localization.Get("STR_METERS");
        }

        return text;
    }

    /// <summary>
    /// Decodes a hex colour "RRGGBB", e.g. "FF8000" gives orange, fully opaque.
    /// </summary>
    public static Color DecodeColor(string color)
    {
        int rgb = int.Parse(color, NumberStyles.HexNumber);

        return ColorRGB((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF, 255f);
    }

    /// <summary>
    /// A colour from 0-255 values.
    /// </summary>
    public static Color ColorRGB(float r, float g, float b, float a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static bool IsSonyDevice()
    {
        return SystemInfo.deviceModel.ToUpper().StartsWith("SONY");
    }
}
