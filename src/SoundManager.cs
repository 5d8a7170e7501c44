using UnityEngine;

/// <summary>
/// Music and sound effects. The music and effect volumes are 0 or 1 and kept in PlayerPrefs;
/// muted effects are not played. The engine here has no audio output.
/// </summary>
public static class SoundManager
{
    public enum MusicType
    {
        FRONTEND,
        INGAME,
    }

    private const string MusicVolumeKey = "MusicVolume";
    private const string SfxVolumeKey = "SfxVolume";

    private static MusicType _music = MusicType.FRONTEND;

    public static void SetMusic(MusicType type)
    {
        _music = type;
    }

    public static void PlayMusic()
    {
        DebugLog("Music " + _music + " plays at volume " + GetMusicVolume());
    }

    public static void StopMusic()
    {
        DebugLog("Music stops");
    }

    public static float GetMusicVolume()
    {
        return PlayerPrefs.GetInt(MusicVolumeKey, 1);
    }

    public static void SetMusicVolume(float volume)
    {
        PlayerPrefs.SetInt(MusicVolumeKey, (int)volume);
    }

    public static float GetSfxVolume()
    {
        return PlayerPrefs.GetInt(SfxVolumeKey, 1);
    }

    public static void SetSfxVolume(float volume)
    {
        PlayerPrefs.SetInt(SfxVolumeKey, (int)volume);
    }

    public static void PlaySfx(AudioClip clip)
    {
        if (GetSfxVolume() > 0f)
        {
            DebugLog("Sfx " + clip.name);
        }
    }

    public static void PlaySfxById(SoundEffects.Sfx id)
    {
        PlaySfx(Resources.Load<AudioClip>("Sounds/" + id));
    }

    private static void DebugLog(string message)
    {
    }
}
