/*
 * Region identifiers plus a string-keyed dictionary of RegionInfo loaded from the Game/Regions
 * text resource.
 */
using UnityEngine;
using System.Collections.Generic;

public class Regions
{
    public enum Id
    {
        /// <summary>
        /// NONE is -1 and the real regions count up from 0 in declaration order, so MAX equals the
        /// number of real regions and can size per-region arrays.
        /// </summary>
        NONE = -1,
        BEASTMEN = 0,
        BEASTS_OF_CHAOS,
        BRETONNIA,
        CHAOS_DWARFS,
        CLAN_ESHIN_NORTH,
        CLAN_ESHIN_SOUTH,
        CLAN_MORS,
        CLAN_MOULDER,
        CLAN_PESTILENS_EAST,
        CLAN_PESTILENS_WEST,
        CLAN_SKURVY,
        CLAN_VERMINUS,
        DARK_ELVES_NORTH,
        DARK_ELVES_SOUTH,
        DOGS_OF_WAR,
        DWARFS,
        EMPIRE,
        FOREST_GOBLINS,
        GOBLINS,
        HIGH_ELVES,
        KHORNE,
        LIZARDMEN_NORTH,
        LIZARDMEN_SOUTH,
        NIGHT_GOBLINS,
        NORSCA,
        NURGLE,
        OGRE_KINGDOM_NORTH,
        OGRE_KINGDOM_SOUTH,
        ORCS,
        SAVAGE_ORCS,
        SLAANESH,
        TOMB_KINGS_EAST,
        TOMB_KINGS_WEST,
        TROLLS,
        TZEENTCH,
        VAMPIRE_COUNTS,
        WARRIORS_OF_CHAOS,
        WOOD_ELVES,
        MAX,
    }

    public class RegionInfo
    {
        public string Starter;
        public string Warlord;
        public string WarlordDLC;
    }

    /// <summary>
    /// Keyed by string, not by the Id enum.
    /// </summary>
    public Dictionary<string,RegionInfo> List;

    public static Regions Load()
    {
        return ResourceManager.DeserializeFromTextFile<Regions>("Game/Regions");
    }
}
