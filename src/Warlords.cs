/*
 * Warlord table deserialized from the Game/Warlords text resource into a string-keyed dictionary
 * of WarlordInfo records.
 */
using UnityEngine;
using System.Collections.Generic;

public class Warlords
{
    public class WarlordInfo
    {
        public string Id;
        public string Description;
        public string Portrait;
        public string Logo;
        public string Faction;
        public string Scene;
        public string Color;
        public int    OneLiners;
        public bool   devOnly; // if true, this is only included when using developer tools
    }

    public Dictionary<string,WarlordInfo> List;

    public static Warlords Load()
    {
        return ResourceManager.DeserializeFromTextFile<Warlords>("Game/Warlords");
    }
}
