/*
 * Holds the region and warlord definition tables, loaded during BeginInitialization, and answers
 * lookups by region id or warlord name. A region is looked up by the name of its Regions.Id value.
 * Warlord queries swap in the region's DLC warlord when GameState reports that the player owns
 * that warlord's faction, so GameState must exist before they are called. The singleton Awake
 * keeps the first instance and destroys later copies.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using UnityEngine;

public class MapManager : BaseManager
{
    private static MapManager _instance;

    /// <summary>
    /// Filled in BeginInitialization; the lookup methods need these tables, so they must not be
    /// called before then.
    /// </summary>
    private Regions regionDefs;
    private Warlords warlordDefs;

    // This constructor is needed to prevent accidental instantiations
    protected MapManager()
    {
    }

    public static MapManager GetInstance()
    {
        return _instance;
    }

    protected void Awake()
    {
        // Enforce singleton
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }

    public override void BeginInitialization()
    {
        base.BeginInitialization();

        regionDefs = Regions.Load();
        warlordDefs = Warlords.Load();

        // Loading is synchronous, so initialization can be marked ready immediately.
        ReadyToComplete();
    }

    public override void CompleteInitialization()
    {
        base.CompleteInitialization();
    }

    /// <summary>
    /// Returns the region's starter warlord, or its DLC warlord when the player owns that warlord's
    /// faction.
    /// </summary>
    public string GetStarterWarlord(Regions.Id region)
    {
        string id = region.ToString();

        string warlord = regionDefs.List[id].Starter;

        if (string.IsNullOrEmpty(regionDefs.List[id].WarlordDLC) == false)
        {
            Warlords.WarlordInfo info = GetWarlordInfo(regionDefs.List[id].WarlordDLC);

            if (GameState.GetInstance().HasDLC(info.Faction))
            {
                warlord = regionDefs.List[id].WarlordDLC;
            }
        }

        return warlord;
    }

    /// <summary>
    /// Same substitution as GetStarterWarlord, starting from the region's regular Warlord entry.
    /// </summary>
    public string GetNonStarterWarlord(Regions.Id region)
    {
        string id = region.ToString();

        string warlord = regionDefs.List[id].Warlord;

        if (string.IsNullOrEmpty(regionDefs.List[id].WarlordDLC) == false)
        {
            Warlords.WarlordInfo info = GetWarlordInfo(regionDefs.List[id].WarlordDLC);

            if (GameState.GetInstance().HasDLC(info.Faction))
            {
                warlord = regionDefs.List[id].WarlordDLC;
            }
        }

        return warlord;
    }

    public string GetDLCWarlord(Regions.Id region)
    {
        string id = region.ToString();

        string warlord = regionDefs.List[id].WarlordDLC;

        // An empty or missing DLC entry is reported as null, which GetRegionUnlockCost checks for.
        if (string.IsNullOrEmpty(warlord))
        {
            return null;
        }

        return warlord;
    }

    /// <summary>
    /// A direct lookup by warlord name in the loaded warlord table.
    /// </summary>
    public Warlords.WarlordInfo GetWarlordInfo(string warlord)
    {
        return warlordDefs.List[warlord];
    }
}
