/// <summary>
/// Parts of the doom wheel. Values index GameState's visual upgrades (0..9), and each name is the
/// Part of one entry in Game/Upgrades.
/// </summary>
public class UIDoomWheel
{
    public enum Part
    {
        WHEEL = 0,
        SPOKES,
        BLADES,
        ENGINE,
        ARMOR,
        CANNON,
        FUEL,
        BELL,
        BANNER,
        SEAT,
    }
}
