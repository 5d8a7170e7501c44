/// <summary>
/// The client's version. Kept in the global namespace, where it wins over System.Version.
/// </summary>
public static class Version
{
    public static string Full
    {
        get { return "1.1.2"; }
    }
}
