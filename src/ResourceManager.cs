/// <summary>
/// Reads the game's data files (Game/Regions etc.).
/// </summary>
public static class ResourceManager
{
    public static T DeserializeFromTextFile<T>(string path)
    {
        return Utils.DeserializeFromTextFile<T>(path);
    }
}
