/*
 * Upgrade table deserialized from the Game/Upgrades text resource; each UpgradeInfo derives its
 * string-table keys from Part and Effect and prices its levels by doubling.
 */
using UnityEngine;
using System;

public class Upgrades
{
    public class UpgradeInfo
    {
        public string Part;
        public int MinLevel;
        public int MaxLevel;
        public int CostPerLevel;
        public string Effect;

        public string GpAchievement;

        public bool devOnly; // if true, this is only included when using developer tools

        public string Name // (future-proofing properties)
        {
            get { return "STR_UPGRADE_"+Part.ToUpper(); }
        }
        public string Description
        {
            get { return "STR_UPGRADE_"+Part.ToUpper()+"_DESC"; }
        }
        public string EffectDescription
        {
            get { return "STR_UPGRADE_EFFECT_"+Effect.ToUpper(); }
        }

        public int GetCost(int level)
        {
            // A single-level upgrade, with MinLevel equal to MaxLevel, always costs 0.
            if ( MinLevel == MaxLevel ) return 0; // this upgrade is a one-time buy

            // Cost doubles each level; CostPerLevel 100 gives 100 at level 1, 200 at level 2 and
            // 400 at level 3, and level 0 truncates 0.5 to 0.
            return CostPerLevel * (int)Mathf.Pow(2,level-1);
        }
    }

    public const int MaxLevels = 5;

    public static Upgrades Load()
    {
        return ResourceManager.DeserializeFromTextFile<Upgrades>("Game/Upgrades");
    }

    public UpgradeInfo[] List;

    public static string FormatKey(string part, int level)
    {
        // Example: part "wheel" at level 3 gives "WHEEL03".
        return part.ToUpper() + level.ToString("D2");
    }
}
