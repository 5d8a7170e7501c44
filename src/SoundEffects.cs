using UnityEngine;

/// <summary>
/// Ids of the sound effects played by id; each is the clip Resources/Sounds/&lt;id&gt;.
/// </summary>
public class SoundEffects
{
    public enum Sfx
    {
        AMBIENT,
        SELECT,
        THUD,
        BELL,
        POPUP_OPEN,
        POPUP_CLOSE,
    }
}
