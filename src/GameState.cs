/*
 * Keeps the player's persistent progress in one private GameStateData object and exposes it
 * through accessors: currency, DLC ownership, player name, upgrades, kill totals, story steps, and
 * per-region mission and warlord state. Start creates default data, loads the save file in
 * BeginInitialization, then completes initialization. Other code reads and changes the data in
 * place; for example, GameLogic edits the MissionProgress objects returned here. The data is
 * written as indented JSON with Newtonsoft.Json when the app pauses or quits, but only after
 * initialization is complete. Replacing the data object raises gameStateUpdatedEvent.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using UnityEngine;


public class GameState : BaseManager
{
    #region data
    /// <summary>
    /// One entry per region. progress counts toward the mission's IntParam and done marks it
    /// finished; the other fields record remaining, the region's warlord and an ownership count.
    /// </summary>
    public class MissionProgress
    {
        public int id;
        public int progress;
        public bool done;
        public int remaining;
        public string warlord;
        public int timesOwned;

        public MissionProgress()
        {
            id = 0;
            progress = 0;
            done = false;
            remaining = 0;
            warlord = null;
            timesOwned = 0;
        }
    }

    /// <summary>
    /// Length of VisualUpgrades, which is indexed by (int)UIDoomWheel.Part.
    /// </summary>
    private const int NUM_PARTS = 10;

    /// <summary>
    /// The whole object is serialized as one JSON document; field initializers and the constructor
    /// supply the defaults for a new game.
    /// </summary>
    private class GameStateData
    {
        // Serialized fields

        public string Client;
        public int Currency;
        public List<string> Upgrades;
        public Dictionary<string, int> Kills;
        public int TutorialStep;
        public int NumMissionsStarted;
        public MissionProgress[] Missions;
        public Dictionary<string, int> Stories;
        public string RTAVersion;
        public string RTARemind;
        public int[] VisualUpgrades;
        public bool SonyBonus;

        // v2
        public List<string> DLC;
        public List<string> DLCProcessed;

        // v3
        public int HealthUpgrade;
        public int WarpChargeUpgrade;
        public int WarpDurationUpgrade;


        /// <summary>
        /// Starts at 1; GetRegionUnlockCost uses this count in its exponent.
        /// </summary>
        public int NumRegionsUnlocked = 1;

        public Regions.Id LastRegionPlayed = Regions.Id.NONE;
        public Regions.Id nextRegionTakeOver = Regions.Id.NONE;
        public string PlayerName = _PLAYER_NAME;

        // Constructor
        public GameStateData()
        {
            Upgrades = new List<string>();
            Kills = new Dictionary<string, int>();
            Stories = new Dictionary<string, int>();

            // One MissionProgress for each value below Regions.Id.MAX, indexed by (int)Regions.Id
            // throughout this class.
            Missions = new MissionProgress[(int)Regions.Id.MAX];
            
            VisualUpgrades = new int[NUM_PARTS];

            for (int i = 0; i < Missions.Length; i++)
            {
                Missions[i] = new MissionProgress();
            }

            // v2
            DLC = new List<string>();
            DLCProcessed = new List<string>();
        }
    };
    #endregion
    #region members
    public delegate void GameStateUpdateDelegate();
    /// <summary>
    /// Raised whenever a new GameStateData is installed, whether loaded or reset.
    /// </summary>
    public static event GameStateUpdateDelegate gameStateUpdatedEvent;

    private GameStateData _gameStateData;
    /// <summary>
    /// File name relative to Utils.dataPath; also the Resources path that LoadText falls back to.
    /// </summary>
    private const string _SAVE_FILE = "GameState";
    private const string _PLAYER_NAME = "Biskit";
    /// <summary>
    /// Names longer than this are shortened by the PlayerName setter.
    /// </summary>
    public const int PLAYER_NAME_LENGTH = 16;

    private static GameState _instance = null;

    // This constructor is needed to prevent accidental instantiations
    protected GameState()
    {
    }
    #endregion
    #region currency
    public int Currency
    {
        get { return _gameStateData.Currency; }
    }

    /// <summary>
    /// Changes only the banked total; GameLogic holds a run's pickups separately.
    /// </summary>
    public void AddCurrency(int offset)
    {
        _gameStateData.Currency += offset;
    }
    #endregion
    #region DLC
    /// <summary>
    /// Names are stored upper-cased, and HasDLC upper-cases its argument too, so checks ignore
    /// case. Adding the same name twice stores it twice.
    /// </summary>
    public void AddDLC(string dlc)
    {
        _gameStateData.DLC.Add(dlc.ToUpper());
    }

    /// <summary>
    /// Copies the current list, so DLC added later counts as unprocessed again.
    /// </summary>
    public void SetAllDLCProcessed()
    {
        _gameStateData.DLCProcessed = new List<string>(_gameStateData.DLC);
    }

    public bool HasDLC( string dlc )
    {
        return _gameStateData.DLC.Contains( dlc.ToUpper() );
    }

    /// <summary>
    /// True only for DLC that is owned and not in the processed snapshot; either list being null
    /// counts as no match.
    /// </summary>
    public bool HasUnprocessedDLC( string dlc )
    {
        bool hasDLC = false;
        bool dlcProcessed = false;
       
        if( _gameStateData.DLC != null ) hasDLC = _gameStateData.DLC.Contains( dlc.ToUpper() );
        if( _gameStateData.DLCProcessed != null ) dlcProcessed = _gameStateData.DLCProcessed.Contains( dlc.ToUpper() );

        return hasDLC && (!dlcProcessed);
    }
    #endregion
    #region player name
    public string PlayerName
    {
        get { return _gameStateData.PlayerName; }

        set
        {
            // Trims the value first. Longer than 16 characters keeps the first 13 plus "...",
            // which is 16 in all; for example 20 characters become 13 + 3. A name that is empty
            // after trimming becomes the default name.
            string name = value;
            name = name.Trim();

            if (name.Length > PLAYER_NAME_LENGTH)
            {
                name = name.Substring(0, 13) + "...";
            }

            if (string.IsNullOrEmpty(name))
            {
                name = _PLAYER_NAME;
            }

            _gameStateData.PlayerName = name;
        }
    }

    public string DefaultPlayerName
    {
        get
        {
            return _PLAYER_NAME;
        }
    }
    #endregion
    #region RTA

    public string RTAVersion
    {
        get
        {
            return _gameStateData.RTAVersion;
        }
        set
        {
            _gameStateData.RTAVersion = value;
        }
    }

    public string RTARemind
    {
        get
        {
            return _gameStateData.RTARemind;
        }
        set
        {
            _gameStateData.RTARemind = value;
        }
    }
    #endregion
    #region sony bonus
    public bool SonyBonus
    {
        get
        {
            return _gameStateData.SonyBonus;
        }
        set
        {
            _gameStateData.SonyBonus = value;
        }
    }
    #endregion
    #region upgrades
    /// <summary>
    /// Returns zeros if the data object has not been created yet, for example before Start.
    /// </summary>
    public void GetUpgradeLevels(ref int health, ref int warpCharge, ref int warpDuration)
    {
        if (_gameStateData != null)
        {
            health = _gameStateData.HealthUpgrade;
            warpCharge = _gameStateData.WarpChargeUpgrade;
            warpDuration = _gameStateData.WarpDurationUpgrade;
        }
        else
        {
            health = 0;
            warpCharge = 0;
            warpDuration = 0;
        }
    }


    public bool IsUpgradeUnlocked(string part, int level)
    {
        string key = Upgrades.FormatKey(part, level);

        return _gameStateData.Upgrades.Contains(key);
    }

    /// <summary>
    /// Records the level key and then raises the counter matching the upgrade's Effect; any other
    /// Effect only records the key.
    /// </summary>
    public void UnlockUpgrade(Upgrades.UpgradeInfo info, int level)
    {
        string key = Upgrades.FormatKey(info.Part, level);

        _gameStateData.Upgrades.Add(key);

        if (info.Effect == "Health")
        {
            _gameStateData.HealthUpgrade++;
        }
        else
        if (info.Effect == "WarpCharge")
        {
            _gameStateData.WarpChargeUpgrade++;
        }
        else
        if (info.Effect == "WarpDuration")
        {
            _gameStateData.WarpDurationUpgrade++;
        }
    }


    /// <summary>
    /// Probes levels 1, 2, 3 and so on, stopping at the first one that is missing. With keys for 1
    /// and 2 the probe fails at 3 and returns 2; if only level 2 is unlocked, it returns 0.
    /// </summary>
    public int GetHighestUpgradeLevel(string part)
    {
        int level = 0;
        bool exists = true;

        do
        {
            level++;

            string key = Upgrades.FormatKey(part, level);
            exists = _gameStateData.Upgrades.Contains(key);

        }
        while (exists == true);

        return level - 1;
    }

    /// <summary>
    /// Level 0 is always accepted, since the highest unlocked level is never below 0; higher levels
    /// must already be unlocked.
    /// </summary>
    public void SetUpgradeVisual(UIDoomWheel.Part part, int level)
    {        
        

        if (level <= GetHighestUpgradeLevel(part.ToString()))
        {
            _gameStateData.VisualUpgrades[(int)part] = level;
            DebugLog("Save part " + part.ToString() + " to level " + level.ToString());
        }
        else
        {
            DebugLog("Cannot save part " + part.ToString());
        }
    }

    public int GetUpgradeVisual(UIDoomWheel.Part part)
    {
        return _gameStateData.VisualUpgrades[(int)part];
    }
    #endregion
    #region kills
    /// <summary>
    /// Adds each incoming count to the stored total, creating entries for new names.
    /// </summary>
    public void RecordKills(Dictionary<string, int> kills)
    {
        foreach (string key in kills.Keys.ToArray())
        {
            if (_gameStateData.Kills.ContainsKey(key) == true)
            {
                _gameStateData.Kills[key] += kills[key];
            }
            else
            {
                _gameStateData.Kills.Add(key, kills[key]);
            }
        }
    }

    public int GetNumKills(string key )
    {
        if (_gameStateData.Kills.ContainsKey(key) == true)
        {
            DebugLog("Found " + key + " with that many kills " + _gameStateData.Kills[key]);
            return _gameStateData.Kills[key];
        }
        else
        {
            DebugLog("Not found " + key);
            return 0;
        }
    }
    #endregion
    #region story
    public int GetStoryProgress(string warlord)
    {
        if (_gameStateData.Stories.ContainsKey(warlord) == true)
        {
            DebugLog("Found " + warlord + " story at " + _gameStateData.Stories[warlord]);
            return _gameStateData.Stories[warlord];
        }
        else
        {
            DebugLog("Not found " + warlord);
            return 0;
        }
    }

    /// <summary>
    /// The first advance for a warlord stores 1; after that each call adds one.
    /// </summary>
    public void AdvanceStory(string warlord)
    {
        if (_gameStateData.Stories.ContainsKey(warlord) == true)
        {
            int level = _gameStateData.Stories[warlord];
            DebugLog("Found " + warlord + " story at " + level);
            _gameStateData.Stories[warlord] = ++level;
        }
        else
        {
            DebugLog("Not found " + warlord);
            _gameStateData.Stories.Add(warlord, 1);
        }
    }
    #endregion
    #region regions
    public void SetRegionWarlord(Regions.Id region, string warlord)
    {
        _gameStateData.Missions[(int)region].warlord = warlord;
    }

    public string GetRegionWarlord(Regions.Id region)
    {
        return _gameStateData.Missions[(int)region].warlord;
    }

    /// <summary>
    /// Marks the region's mission as done with nothing remaining and installs its starter warlord.
    /// The unlock count goes up on every call, including repeat calls for the same region.
    /// </summary>
    public void UnlockRegion(Regions.Id region)
    {
        string warlord = MapManager.GetInstance().GetStarterWarlord(region);

        _gameStateData.Missions[(int)region].warlord = warlord;
        _gameStateData.Missions[(int)region].done = true;
        _gameStateData.Missions[(int)region].remaining = 0;


        _gameStateData.NumRegionsUnlocked++;
    }

    public int GetNumRegionsUnlocked()
    {
        return _gameStateData.NumRegionsUnlocked;
    }

    /// <summary>
    /// A region whose DLC warlord belongs to an owned faction is free. Otherwise the cost is 13 ×
    /// 1.22^(n−1), truncated: n=1 gives 13, n=2 gives 15, n=3 gives 19.
    /// </summary>
    public int GetRegionUnlockCost(Regions.Id region)
    {
        string warlord = MapManager.GetInstance().GetDLCWarlord(region);

        if (warlord != null)
        {
            Warlords.WarlordInfo info = MapManager.GetInstance().GetWarlordInfo(warlord);
            if (HasDLC(info.Faction))
            {
                return 0;
            }
        }

        int n = _gameStateData.NumRegionsUnlocked;
        return (int)(13.0f * Mathf.Pow(1.22f, n - 1));
    }
    #endregion
    #region last region
    public Regions.Id LastRegionPlayed
    {
        get { return _gameStateData.LastRegionPlayed; }

        set
        {
            _gameStateData.LastRegionPlayed = value;
        }
    }

    public Regions.Id NextRegionToTakeOver
    {
        get { return _gameStateData.nextRegionTakeOver; }

        set
        {
            _gameStateData.nextRegionTakeOver = value;
        }
    }
    #endregion
    #region tutorial
    public int TutorialStep
    {
        get { return _gameStateData.TutorialStep; }

        set
        {
            _gameStateData.TutorialStep = value;
        }
    }
    #endregion
    #region missions

    public int GetNumMissionsStarted()
    {
        return _gameStateData.NumMissionsStarted;
    }

    /// <summary>
    /// Starts a fresh mission for the region, clearing progress and done, and counts it in
    /// NumMissionsStarted.
    /// </summary>
    public void SetMissionForRegion(Regions.Id id, int mission, int remaining)
    {
        DebugLog("SetMissionForRegion " + id + " to " + mission);

        _gameStateData.Missions[(int)id].id = mission;
        _gameStateData.Missions[(int)id].done = false;
        _gameStateData.Missions[(int)id].progress = 0;
        _gameStateData.Missions[(int)id].remaining = remaining;

        _gameStateData.NumMissionsStarted++;
    }

    public int GetMissionForRegion( Regions.Id id )
    {
        return _gameStateData.Missions[(int)id].id;
    }

    /// <summary>
    /// Returns the stored object itself, so a caller's changes end up in the next save.
    /// </summary>
    public MissionProgress GetMissionProgressForRegion(Regions.Id id)
    {
        DebugLog("GetMissionProgressForRegion " + _gameStateData.Missions[(int)id].progress );
        return _gameStateData.Missions[(int)id];
    }
    #endregion
    #region static_methods
    public static GameState GetInstance()
    {
        return _instance;
    }
    #endregion
    #region unity_handlers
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

    /// <summary>
    /// Fresh defaults are in place before loading, so accessors work even if loading finds no file.
    /// </summary>
    void Start()
    {
        _gameStateData = new GameStateData();
        BeginInitialization();
        ReadyToComplete();
        CompleteInitialization();
    }

    #endregion
    #region BaseManagerApi
    public override void BeginInitialization()
    {
        base.BeginInitialization();

        LoadState();
    }

    public override void CompleteInitialization()
    {
        base.CompleteInitialization();
    }
    #endregion
    #region file_control
    /// <summary>
    /// The null check skips the call when nothing is subscribed.
    /// </summary>
    private void InstallNewGameStateData(GameStateData gsd)
    {
        _gameStateData = gsd;

        if (gameStateUpdatedEvent != null)
            gameStateUpdatedEvent();
    }

    /// <summary>
    /// Installs defaults and tries to save them; SaveLocally writes nothing until initialization is
    /// complete.
    /// </summary>
    public void ResetState()
    {
        InstallNewGameStateData(new GameStateData());
        SaveLocally();
    }

    /// <summary>
    /// When deserialization returns null, the data falls back to fresh defaults through ResetState.
    /// </summary>
    public void LoadState()
    {
        GameStateData gsd = Utils.DeserializeFromTextFile<GameStateData>(_SAVE_FILE);

        if (gsd != null)
        {
            InstallNewGameStateData(gsd);
            DebugLog("LOADED " + _gameStateData.Kills.Keys);
        }
        else
        {
            ResetState();
        }
    }
    /// <summary>
    /// Stamps the running version into Client just before writing.
    /// </summary>
    public void SaveLocally()
    {
        if (IsComplete() == true)
        {
            _gameStateData.Client = Version.Full;
            SerializeToTextFile(_SAVE_FILE, _gameStateData);
        }
    }

    private void DeleteLocalSaveFiles()
    {
        string saveFile = Utils.dataPath + _SAVE_FILE;

        if (File.Exists(saveFile))
        {
            File.Delete(saveFile);
        }
    }
    #endregion
    #region pause_handlers
    /// <summary>
    /// Saves when the app is paused; resuming only logs.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            SaveLocally();
        }
        else
        {
            DebugLog("Resume from pause handler");
        }
    }

    private void OnApplicationQuit()
    {
        SaveLocally();
    }
    #endregion
    #region static_methods
    /// <summary>
    /// An existing file is overwritten by a new StreamWriter. Otherwise the directory derived from
    /// Utils.dataPath is created first and a new text file is made.
    /// </summary>
    public static TextWriter SaveStream(string filePath)
    {
        string fullPath = Utils.dataPath + filePath;

        StreamWriter writer = null;

        if (File.Exists(fullPath))
        {
            writer = new StreamWriter(fullPath);
        }
        else
        {
            // Create a file to write to.
            Directory.CreateDirectory(Path.GetDirectoryName(Utils.dataPath));
            writer = File.CreateText(fullPath);
        }

        return writer;
    }

    /// <summary>
    /// Reads the file under Utils.dataPath if it exists, otherwise a TextAsset at the same
    /// Resources path; returns null if neither is found.
    /// </summary>
    static public string LoadText(string filePath)
    {
        string text = null;

        string fullPath = Utils.dataPath + filePath;

        if (File.Exists(fullPath))
        {
            // Open the stream and read it back.
            TextReader tr = new StreamReader(fullPath);
            text = tr.ReadToEnd();
            tr.Close();
        }

        // fallback to resources folder if not found elsewhere
        if (text == null)
        {
            TextAsset txtAsset = (TextAsset)Resources.Load(filePath, typeof(TextAsset));

            if (txtAsset != null)
            {
                TextReader tr = new StringReader(txtAsset.text);
                text = tr.ReadToEnd();
            }
        }

        return text;
    }
    #endregion
    #region json_serialize
    /// <summary>
    /// Returns false if the writer or the JSON string is null; the using block disposes the writer,
    /// which flushes the text to disk.
    /// </summary>
    public static bool SerializeToTextFile(string path, object obj)
    {
        // NOTE: Don't have Json serialize the enums into strings. It makes the file
        // too big.
        using (TextWriter saveFile = SaveStream(path))
        {
            string data = JsonConvert.SerializeObject(obj, Formatting.Indented);

            if (saveFile == null || data == null)
            {
                return false;
            }

            saveFile.Write(data);
        }
        return true;
    }
    #endregion
    #region debug
    /// <summary>
    /// The body is empty, so log calls in this class have no effect.
    /// </summary>
    static void DebugLog(string message )
    {
    }
    #endregion
}
