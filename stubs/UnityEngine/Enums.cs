// Stand-ins for Unity's FontStyle and SystemLanguage enums (the values the game names or gets).
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
    }

    public enum SystemLanguage
    {
        English,
    }
}
