using UnityEngine;

/// <summary>
/// What the game needs to know about the device: the platform name used in content paths, the
/// texture resolution ("hd" from a 1080-pixel-high screen, else "sd") with its scale, and the
/// screen's aspect ratio.
/// </summary>
public static class Device
{
    public static string PlatformName { get { return "android"; } }

    public static string Resolution { get { return Screen.height >= 1080 ? "hd" : "sd"; } }

    public static float ResolutionFactor { get { return Resolution == "hd" ? 1.0f : 0.5f; } }

    public static float aspectRatio { get { return (float)Screen.width / (float)Screen.height; } }
}
