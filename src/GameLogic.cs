/*
 * Runs one play session of a level as a state machine. BeginLevel places the player object, points
 * the camera at it, loads the current region's mission and enters WaitingForGo. When the camera's
 * intro sequence ends, the mission banner is shown and the state becomes Active, where mission
 * progress is checked every frame. Gameplay code reports events through RecordKill, RecordFever,
 * RecordPlay and AddCurrency, which update per-run tallies and the mission progress object shared
 * with GameState. ResetLevel returns spawned objects to their pools and rebuilds the ribbon
 * generators for a replay. BeginLevel must run before the Record methods and Stop, since they use
 * _mission, _progress and _doomWheel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The private methods WaitingForGo_Start, WaitingForGo_Update, Active_Start and Active_Update are
/// per-state handlers named after State values; nothing in this class calls them directly.
/// </summary>
public class GameLogic: FiniteStateMachine<GameLogic.State>
{
    public enum State
    {
        Idle,
        WaitingForGo,
        Active,
        Stopped
    };

    /// <summary>
    /// Holds the single live instance, assigned in Awake and returned by GetInstance.
    /// </summary>
    private static GameLogic _instance = null;

    /// <summary>
    /// The player object is put at this height straight above its parent's origin when a level
    /// begins and when it resets.
    /// </summary>
    private const float DoomwheelStartHeight = 20.0f;

    private ScreenHUD _myHud;
    private GameObject _myHudGo;
    private CameraController _cameraController;
    private Player _doomWheel = null;

    /// <summary>
    /// Set by the Record methods and AddCurrency so that the next UpdateMission shows the banner
    /// even if the mission is not finished; UpdateMission clears it again.
    /// </summary>
    private bool _showMission = false;

    // Data cached at the beginning of the level
    private Missions.MissionInfo _mission;
    /// <summary>
    /// This is the same object GameState stores for the region, so every change made here also
    /// changes the progress that GameState saves.
    /// </summary>
    private GameState.MissionProgress _progress;

    /// <summary>
    /// Counts registrations per compound-enemy identifier; an identifier stays in the dictionary
    /// while its count is at least one.
    /// </summary>
    private Dictionary<int, int> _compoundEnemies;
    /// <summary>
    /// Kill counts for this run only, keyed by enemy name; SaveKills adds them into the persistent
    /// totals.
    /// </summary>
    private Dictionary<string, int> _enemiesKilled;
    /// <summary>
    /// Last whole-number x position already credited to a TRAVEL mission, so each update adds only
    /// the new distance.
    /// </summary>
    private int _distanceTravelled;
    /// <summary>
    /// Currency picked up this run that has not been added to GameState; GetCurrency reports the
    /// two together.
    /// </summary>
    private int _currencyCollected;

    /// <summary>
    /// Assigned by LevelData.Awake from the level's CurrencyPrefab.
    /// </summary>
    private string _currencyType;

    /// <summary>
    /// Scene name most recently passed to LoadLevelScene.
    /// </summary>
    private string _lastLevel;

    public string CurrencyType
    {
        get { return _currencyType; }
        set { _currencyType = value; }
    }

    public CameraController GameCamera
    {
        get
        {
            return _cameraController;
        }
    }

    // This constructor is needed to prevent accidental instantiations
    protected GameLogic()
    {
    }

    public static GameLogic GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// If another instance already exists, this one destroys its whole GameObject and returns, so
    /// the first instance is kept.
    /// </summary>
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
    /// Creates the dictionaries; ResetCache clears them, so BeginLevel and ResetLevel depend on
    /// Start having run first.
    /// </summary>
    protected override void Start()
    {
        currentState = State.Idle;

        _compoundEnemies = new Dictionary<int, int>();
        _enemiesKilled = new Dictionary<string, int>();
    }

    /// <summary>
    /// _myHud stays null when the given object has no ScreenHUD; BeginLevel then logs an error
    /// before calling Reset on it.
    /// </summary>
    public void SetHUD(GameObject theHud)
    {
        _myHudGo = theHud;
        _myHud = _myHudGo.GetComponent<ScreenHUD>();
    }

 
    /// <summary>
    /// Looks at every active GameObject in the scene. One with a DespawnDistance goes back to that
    /// component's own pool; otherwise, if MainObjectPool recognises its name, it goes back to the
    /// main pool; anything else is left alone.
    /// </summary>
    private void RepoolAllObjects()        {
        GameObject[] objectsInScene = GameObject.FindObjectsOfType<GameObject>();
        
        for (int i = 0; i < objectsInScene.Length; i++)
        {
            // Is this something that has a simple pool associated with it?
            if( objectsInScene[i].GetComponent<DespawnDistance>() != null )
            {
                DebugLog("Repool spawnable " + objectsInScene[i].name + " to pool " + objectsInScene[i].GetComponent<DespawnDistance>().Pool.name);

                objectsInScene[i].GetComponent<DespawnDistance>().Pool.PoolObject(objectsInScene[i]);
            }
            else
            // Is this an object that came from the Big Pool
            if (MainObjectPool.GetInstance().IsObjectTypePooled(objectsInScene[i].name))
            {
                DebugLog("Repool pooled " + objectsInScene[i].name);
                MainObjectPool.GetInstance().PoolObject(objectsInScene[i]);
            }
            else
            {
                DebugLog("Not a pooled object " + objectsInScene[i].name);
            }
        }

        DebugLog("Done repooling");
    }

    /// <summary>
    /// Finds the object tagged ObjectPool and asks its ObjectPool component to dump its high-water
    /// marks.
    /// </summary>
    private void AutoTunePools()
    {
        GameObject poolGO = GameObject.FindGameObjectWithTag("ObjectPool");
        ObjectPool pool = poolGO.GetComponent<ObjectPool>();

        pool.DumpHighwaterMarks();
    }

    /// <summary>
    /// Hides the player object that BeginLevel stored.
    /// </summary>
    public void  Stop()
    {

        currentState = State.Stopped;

        _doomWheel.gameObject.SetActive(false);
    }

    public void ClearMission()
    {
        _mission = null;
        _progress = null;
    }

    public void LoadLevelScene(string level)
    {
        _lastLevel = level;
        SceneManager.LoadScene(level);
    }

    public string GetLevelScene()
    {
        return _lastLevel;
    }

    private void ResetCache()
    {
        _distanceTravelled = 0;
        _currencyCollected = 0;
        _compoundEnemies.Clear();
        _enemiesKilled.Clear();

        ResetMission();
    }

    /// <summary>
    /// Order matters: the player is moved back to the start height, spawned objects are repooled,
    /// every generator is reset before any generator spawns its initial blocks, and the cache is
    /// cleared last, which also zeroes single-run mission progress.
    /// </summary>
    public void ResetLevel()
    {
        currentState = State.Idle;

        _doomWheel.transform.localPosition = Vector3.up * DoomwheelStartHeight;

        RepoolAllObjects();

        RibbonGenerator[] generators = FindObjectsOfType<RibbonGenerator>();

        DebugLog("ResetLevel found this many ribbon generators: " + generators.Length);

        for(int i=0; i < generators.Length; i++)
        {
            generators[i].Reset();
        }

        for (int i = 0; i < generators.Length; i++)
        {
            generators[i].SpawnInitialBlocks();
        }

        ResetCache();
    }

    /// <summary>
    /// The null checks only log an error; execution goes on to the calls that follow in every case.
    /// </summary>
    public void BeginLevel(Player doomwheel)
    {
        _doomWheel = doomwheel;

        if (_doomWheel == null) Debug.LogError("GameLogic.BeginLevel unable to find Doomwheel!");
        _doomWheel.gameObject.SetActive(true);

        _doomWheel.transform.localPosition = Vector3.up * DoomwheelStartHeight;
        _doomWheel.Reset();

        _cameraController = Camera.main.GetComponent<CameraController>();
        
        if (_cameraController == null) Debug.LogError("GameLogic.BeginLevel unable to find CameraController!");
        _cameraController.gameObject.SetActive(true);
        _cameraController.SetTarget(_doomWheel);

        if (_myHud == null) Debug.LogError("GameLogic.BeginLevel unable to find Hud!");

        _myHud.Reset();

        // The mission must be fetched before ResetCache, because ResetMission reads
        // _mission.SingleRun.
        RetrieveActiveMission();

        ResetCache();

        currentState = State.WaitingForGo;
    }

    /// <summary>
    /// True in the two phases before play starts, Idle and WaitingForGo.
    /// </summary>
    public bool IsScripted()
    {
        return ( currentState == State.WaitingForGo || currentState == State.Idle );
    }

    /// <summary>
    /// Player input stays off until Active_Start turns it back on.
    /// </summary>
    private void WaitingForGo_Start()
    {
        DebugLog("GameLogic.WaitingForGo Start");
        _doomWheel.allowInput = false;
        _cameraController.PlayIntroSequence();
    }

    /// <summary>
    /// Waits until the camera has left its SEQUENCE state, then shows the banner once and switches
    /// to Active. The percentage is worked out in floats, for example progress 3 of IntParam 10
    /// gives 0.3; a finished mission shows 0 and passes false for the last argument.
    /// </summary>
    private void WaitingForGo_Update()
    {
        if( _cameraController.state != CameraController.State.SEQUENCE)
        {
            float percentage = 0.0f;

            if (_progress.done == true)
            {
                UIController.GetInstance().HUD.ShowMissionBanner(_mission.Id, _progress.done, percentage, false);
            }
            else
            {
                percentage = (float)_progress.progress / (float)_mission.IntParam;
                UIController.GetInstance().HUD.ShowMissionBanner(_mission.Id, _progress.done, percentage, true);
            }

            currentState = State.Active;
        }
    }

    private void Active_Start()
    {
        DebugLog("GameLogic.Active Start");
        _doomWheel.allowInput = true;
    }

    /// <summary>
    /// Passes true, so the banner can include the progress display while the mission is unfinished.
    /// </summary>
    private void Active_Update()
    {
        UpdateMission(true);
    }

    /// <summary>
    /// The body is empty, so logging calls have no effect apart from building their message
    /// strings.
    /// </summary>
    private void DebugLog(string message)
    {
    }

    /// <summary>
    /// Counts only toward a FEVER mission; the banner appears on the next UpdateMission.
    /// </summary>
    public void RecordFever()
    {
        if( _mission.Type == "FEVER" )
        {
            _progress.progress++;
            _showMission = true;
        }
    }

    /// <summary>
    /// Unlike the other Record methods, this one calls UpdateMission at once and passes false, so
    /// the banner is shown without the progress display.
    /// </summary>
    public void RecordPlay()
    {
        if (_mission.Type == "PLAY")
        {
            _progress.progress++;
            _showMission = true;
            UpdateMission(false);
        }
    }

    /// <summary>
    /// Registering the same identifier twice gives it a count of 2.
    /// </summary>
    public void RegisterCompoundEnemy( int identifier )
    {
        if (_compoundEnemies.ContainsKey(identifier) == false)
        {
            _compoundEnemies.Add(identifier, 1);
        }
        else
        {
            _compoundEnemies[identifier]++;
        }
    }

    /// <summary>
    /// Lowers the count and removes the identifier when the count would fall below one; identifiers
    /// that are not registered are ignored.
    /// </summary>
    public void UnregisterCompoundEnemy( int identifier )
    {
        if (_compoundEnemies.ContainsKey(identifier) == true)
        {
            if (_compoundEnemies[identifier] > 1)
            {
                _compoundEnemies[identifier]--;
            }
            else
            {
                _compoundEnemies.Remove(identifier);
            }
        }
    }

    /// <summary>
    /// The kill is counted only if the identifier is registered, and the whole entry is then
    /// removed whatever its count. A second call with the same identifier does nothing until the
    /// identifier is registered again.
    /// </summary>
    public void RecordCompoundKill( string enemyName, int identifier )
    {
        // If we have this identifier in our dictionary
        if (_compoundEnemies.ContainsKey(identifier) == true)
        {
            RecordKill(enemyName);
            _compoundEnemies.Remove(identifier);
        }
    }

    /// <summary>
    /// A KILL mission counts either an exact name match or any kill when StringParam is "*". Only
    /// names longer than one character force the banner, so wildcard kills do not. Every kill is
    /// also added to the per-run tally, and an empty name is counted under the empty key.
    /// </summary>
    public void RecordKill(string enemyName)
    {
        if( string.IsNullOrEmpty( enemyName ) )
        {
            DebugLog("Warning! Missing enemy name for whatever was just killed.");
        }

        if (_mission.Type == "KILL" )
        {
            if( (enemyName == _mission.StringParam) || (_mission.StringParam == "*" ) )
            {
                _progress.progress++;

                if (_mission.StringParam.Length > 1)
                {
                    _showMission = true;
                }
            }
        }

        if (_enemiesKilled.ContainsKey(enemyName ) == true )
        {
            _enemiesKilled[enemyName]++;
        }
        else
        {
            _enemiesKilled.Add(enemyName, 1 );
        }
    }

    /// <summary>
    /// Adds this run's tallies to GameState's persistent totals; _enemiesKilled itself is left
    /// unchanged.
    /// </summary>
    public void SaveKills()
    {
        GameState.GetInstance().RecordKills( _enemiesKilled );
    }

    /// <summary>
    /// Adds up the per-run counts over every enemy name.
    /// </summary>
    public int GetTotalKills()
    {
        int total = 0;

        int[] killCounts = _enemiesKilled.Values.ToArray();

        for( int i=0; i < killCounts.Length; i++ )
        {
            total += killCounts[i];
        }

        return total;
    }

    /// <summary>
    /// The banked total plus this run's uncommitted pickups.
    /// </summary>
    public int GetCurrency()
    {
        return GameState.GetInstance().Currency + _currencyCollected;
    }

    /// <summary>
    /// Unlike the other Record methods, this one checks whether _mission is null. Single-run
    /// COLLECT missions update progress without forcing the banner, and a negative offset reduces
    /// both totals.
    /// </summary>
    public void AddCurrency(int offset)
    {
        if( _mission != null && _mission.Type == "COLLECT" )
        {
            _progress.progress += offset;

            if (_mission.SingleRun == false)
            {
                _showMission = true;
            }
        }

        _currencyCollected += offset;
    }

    /// <summary>
    /// Uses the region GameState last recorded as played to find both the mission definition and
    /// its stored progress object.
    /// </summary>
    private void RetrieveActiveMission()
    {
        Regions.Id region = GameState.GetInstance().LastRegionPlayed;
        int missionId = GameState.GetInstance().GetMissionForRegion( region );

        _mission = MissionManager.GetInstance().GetMissionInfo(missionId);
        _progress = GameState.GetInstance().GetMissionProgressForRegion(region);
    }

    /// <summary>
    /// Progress on a single-run mission restarts at zero on each run; other missions keep what they
    /// have accumulated.
    /// </summary>
    private void ResetMission()
    {
        // Single-run missions should reset at the start of every run.
        if (_mission.SingleRun == true)
        {
            _progress.progress = 0;
        }
    }

    /// <summary>
    /// Once the mission is done, this returns at once, leaving _showMission unchanged.
    /// </summary>
    private void UpdateMission( bool includeProgress )
    {
        // The mission is over, any further checks just waste power
        if (_progress.done == true) return;


        if ( _mission.Type == "TRAVEL" )
        {
            // The cast truncates toward zero. Example: after 40 has been credited, an x of 57.8
            // gives pos 57, so the gain is 17 and 57 becomes the new baseline.
            int pos = (int)(Player.GetInstance().transform.position.x);
            int gain = pos - _distanceTravelled;
            _progress.progress += gain;

            _distanceTravelled = pos;
        }


        // Now, check to see if we are done

        _progress.done = _progress.progress >= _mission.IntParam;

        if (_progress.done == true || _showMission == true)
        {
            // Shows the progress display only when the caller asked for it and the mission is
            // still unfinished.
            float percentage = (float)_progress.progress / (float)_mission.IntParam;

            UIController.GetInstance().HUD.ShowMissionBanner(_mission.Id, _progress.done, percentage, (includeProgress && _progress.done == false));
        }

        _showMission = false;
    }
}
