// Stand-ins for Unity's FontStyle and SystemLanguage enums (the values the game names or supports).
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
        French,
        German,
        Spanish,
        Italian,
        Russian,
    }
}
