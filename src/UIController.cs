/*
 * Drives the game's whole screen flow as one state machine. It runs from boot and content download
 * through manager start-up, the frontend menus, level loading, play, pause and results, and back
 * again. Transitions happen by assigning currentState, mostly inside MoveForward, which picks the
 * next state from the current one plus a string tag, and inside MoveBackward. Each state's work
 * sits in methods named after it with _Start, _Update or _End suffixes. Screens are prefabs loaded
 * from Resources and parented under RootPanel or PopupPanel, with one instance slot per kind, so a
 * state's _Start loads its screen and its _End destroys it. Shared fields carry data across
 * transitions: whereToBackup holds the level or item tag, stateAfterLoading the destination after
 * unloading, and _lastBranch a single return point for side trips such as the store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Singleton class that controls display items in the game.
/// </summary>
public class UIController : FiniteStateMachine<UIController.State>
{
    /// <summary>
    /// Signature of the callbacks that the fade methods store in fadeCallback, to be run once by
    /// EndFade.
    /// </summary>
    public delegate void FadeCallback();

    /// <summary>
    /// Each value names one state of the flow; Invalid marks an empty _lastBranch slot and the
    /// unset initial stateAfterLoading.
    /// </summary>
    public enum State
    {
        // Start up
        InBoot,
        InDownloadConfig,
        InDownloadVersions,
        InDownloadAssets,
        InReboot,
        InStartManagers,
        InProcessManagers,
        InFinalizeManagers,

        // Menus
        InCriticalError,
        InTitle,
        InMainMenu,
        InMap,

        // Load game
        InLoadGame,
        InLoadGameActors,
        InLoadGameProps,
        InLoadGameObstacles,
        InLoadGameScene,
        InLoadGameSceneLocal,  // This state is only used when playing in the editor
        InStartGameScene,

        // In game dynamics
        InRestartGame,
        InGame,
        InPause,

        // Unload game
        InUnloadGame,

        // Sub menus
        InOptions,
        InHelp,
        InLanguage,
        InCredits,
        InCharacter,

        // Game results
        InCooldown,
        InResults,

        // Misc
        InGacha,
        InWorkshop,
        InThingsMenu,
        InThings,
        InStore,

        Invalid,
    }

    /// <summary>
    /// Set by the first Awake and read by GetInstance; it stays null until then.
    /// </summary>
    private static UIController _instance = null;
    /// <summary>
    /// Holds the single pending fade callback; starting a new fade overwrites any callback that has
    /// not run yet.
    /// </summary>
    private FadeCallback fadeCallback = null;
    /// <summary>
    /// Destination taken when InUnloadGame finishes its setup, and by FadeIsOverGoToMenu; it is set
    /// just before entering InUnloadGame or InRestartGame.
    /// </summary>
    private State stateAfterLoading = State.Invalid;
    /// <summary>
    /// Tag passed to MoveForward from InMap or InThingsMenu and kept for later states: the level
    /// name used while loading, or the kind of things shown by the Things screen.
    /// </summary>
    private string whereToBackup = null;
    private Camera _gameCamera = null;
    private Camera _backCamera = null;
    public UIPanel RootPanel = null;
    public UIPanel PopupPanel = null;
    public UILabel oWatermark = null;
    public Material DefaultSkybox = null;
    private UICamera _UICameraFE = null;
    private UICamera _UICameraIG = null;
    private Player _doomwheel = null;
    /// <summary>
    /// Single return slot for side trips, filled by PushBranch or Mark and emptied by PopBranch;
    /// Invalid means nothing is saved.
    /// </summary>
    private State _lastBranch = State.Invalid;
	/// <summary>
	/// When true, the next InDownloadAssets only checks whether a download is needed and clears the
	/// flag, instead of starting the downloads.
	/// </summary>
	private bool checkForNewContent = false;
    private const string TenjinKey = "YOUR_TENJIN_API_KEY";
    private ScreenScrim Scrim = null;
    private TransitionCutout Cutout = null;
    private Transition Parchment = null;
    private UILabel Loading = null;
    private TutorialHand TutorialHand = null;
    public bool stopAllInputs = false;
    /// <summary>
    /// Screen-sized render texture that the frontend UI camera draws into, later handed to the
    /// background transition effect as _FrontTex.
    /// </summary>
    private RenderTexture rt = null;

    /// <summary>
    /// Keeps one instance. A duplicate's GameObject is destroyed and _instance keeps the first.
    /// </summary>
    protected void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        _instance = this;
    }

    protected UIController()
    {

    }

    /// <summary>
    /// Returns whichever instance Awake kept, or null if no Awake has run yet.
    /// </summary>
    public static UIController GetInstance()
    {
        return _instance;
    }

    public UICamera GetUICameraMenu()
    {
        return _UICameraFE;
    }

    public UICamera GetUICameraGame()
    {
        return _UICameraIG;
    }

    /// <summary>
    /// Reads the ScreenHUD component from HUDScreen, which exists only between LoadHUD and
    /// UnloadHUD; outside that window HUDScreen is null.
    /// </summary>
    public ScreenHUD HUD
    {
        get
        {
            return HUDScreen.GetComponent<ScreenHUD>();
        }
    }

    public Player GetDoomwheel()
    {
        return _doomwheel;
    }

    /// <summary>
    /// Finds the scene object named CDN and its ConfigParser, returning null if either is absent;
    /// silent suppresses the error logs so the boot path can treat a missing parser as a normal
    /// skip.
    /// </summary>
    private ConfigParser GetConfigParser(bool silent = false)
    {
        ConfigParser config = null;

        GameObject cdn = GameObject.Find("CDN");
        if (null == cdn)
        {
            if (false == silent)
            {
                Debug.LogError("Unable to find CDN GameObject in scene! You must have an object called CDN in the main scene.");
            }
        }
        else
        {
            config = cdn.GetComponent<ConfigParser>();
            if (null == config)
            {
                if (false == silent)
                {
                    Debug.LogError("Unable to find ConfigParser on CDN GameObject! You must attach GameParser to the object called CDN in the main scene.");
                }
            }
        }

        return config;
    }

    /// <summary>
    /// Same lookup as GetConfigParser but for the VersionParser component, and it always logs when
    /// the object or component is missing.
    /// </summary>
    private VersionParser GetVersionParser()
    {
        VersionParser versionParser = null;

        GameObject cdn = GameObject.Find("CDN");
        if (null == cdn)
        {
            Debug.LogError("Unable to find CDN GameObject in scene! You must have an object called CDN in the main scene.");
        }
        else
        {
            versionParser = cdn.GetComponent<VersionParser>();
            if (null == versionParser)
            {
                Debug.LogError("Unable to find VersionParser on CDN GameObject! You must attach VersionParser to the object called CDN in the main scene.");
            }
        }

        return versionParser;
    }

    /// <summary>
    /// Same lookup again for the DownloadManager component on the CDN object, logging whenever it
    /// returns null.
    /// </summary>
    private DownloadManager GetDownloadManager()
    {
        DownloadManager downloadManager = null;

        GameObject cdn = GameObject.Find("CDN");
        if (null == cdn)
        {
            Debug.LogError("Unable to find CDN GameObject in scene! You must have an object called CDN in the main scene.");
        }
        else
        {
            downloadManager = cdn.GetComponent<DownloadManager>();
            if (null == downloadManager)
            {
                Debug.LogError("Unable to find DownloadManager on CDN GameObject! You must attach DownloadManager to the object called CDN in the main scene.");
            }
        }

        return downloadManager;
    }

    /// <summary>
    /// Installed as UICamera.onCustomInput in Setup, so every custom input pass of the UI camera
    /// clears the input locks.
    /// </summary>
    public void myCustomInput()
    {
        InputManager.ClearInputsLock();
    }

    // Use this for initialization
    protected override void Start()
    {
        // The base start runs first, then the language is fixed before Setup, because Setup reads
        // localized texts for the notifications; InBoot is entered last, after all cameras and
        // references are found.
        base.Start();

        // Defaults for Language
        string defaultLanguage = PlayerPrefs.GetString("Language", Application.systemLanguage.ToString());
        // Saved language or, with no saved key, the system language name, e.g. "English" on an
        // English system, passed through ValidateLanguage before use.
        Localization.language = ScreenLanguage.ValidateLanguage(defaultLanguage);
        Localization.Get("STR_YES");

        Setup();

        currentState = State.InBoot;
    }

    /// <summary>
    /// Real time at which the next ambient sound may play; starting at 0 makes the first one play
    /// on the first frontend frame.
    /// </summary>
    float nextSFX = 0;
    /// <summary>
    /// Minimum (x) and maximum (y) seconds between ambient sounds.
    /// </summary>
    public Vector2 SFXDelay = new Vector2(3, 5);

    protected override void Update()
    {
        base.Update();

        // Only in frontend states; with the default delay of 3 to 5, a sound at time 10 schedules
        // the next one between 13 and 15.
        if (InFrontend() && RealTime.time > nextSFX)
        {
            SoundManager.PlaySfxById(SoundEffects.Sfx.AMBIENT);
            nextSFX = RealTime.time + UnityEngine.Random.Range(SFXDelay.x, SFXDelay.y);
        }
    }

    void onAuthenticationFailed(string error)
    {

    }

    void onAuthenticationSucceeded(string message)
    {
    }

    ///	<summary>
    ///Setup for all of the controlled game content before the scene is completely loaded.
    ///	</summary>
    protected virtual void Setup()
    {
        // Routes the UI camera's custom input hook to myCustomInput before anything else is set
        // up.
        UICamera.onCustomInput = myCustomInput;

 
        // Find game camera to use later
        GameObject go = GameObject.Find("Main Camera");
        // Kept for the conversions between game world and UI positions further down.
        _gameCamera = go.GetComponent<Camera>();
        if (null == _gameCamera) Debug.LogError("Cannot find the game camera!");

        // Function to get the background main Camera 
        go = GameObject.Find("Background Camera");
        // Background camera; InLoadGame disables it and InUnloadGame enables it again.
        _backCamera = go.GetComponent<Camera>();
        if (null == _backCamera) Debug.LogError("Cannot find the background camera!");

        // Function to get the UI Camera for the frontEnd
        go = GameObject.Find("UI Camera frontend");
        _UICameraFE = go.GetComponent<UICamera>();
        if (null == _UICameraFE) Debug.LogError("Cannot find the UI camera for the frontend!");
        _UICameraFE.allowMultiTouch = true;
        // Frontend UI renders into this texture with a 32-bit depth buffer instead of straight to
        // the screen; its size is the screen size at Setup time.
        rt = new RenderTexture(Screen.width, Screen.height, 32);
        if (rt == null) Debug.LogError("Unable to instantiate render texture for UI");
        DebugLog("Screen size is " + Screen.width + "," + Screen.height);

        go.GetComponent<Camera>().targetTexture = rt;

        var backTrans = _backCamera.GetComponent<Transition>();
        // The background camera's transition material receives the UI texture, so frontend UI
        // reaches the screen through this material.
        backTrans.Effect.SetTexture("_FrontTex", rt);


        _UICameraFE.gameObject.SetActive(true);

        // Function to get the UI Camera for the game
        go = GameObject.Find("UI Camera in-game");
        _UICameraIG = go.GetComponent<UICamera>();
        if (null == _UICameraIG) Debug.LogError("Cannot find the UI camera for the frontend!");
        _UICameraIG.allowMultiTouch = true;
        // The in-game UI camera starts inactive; InLoadGame and InUnloadGame swap which of the two
        // UI cameras is active.
        _UICameraIG.gameObject.SetActive(false);

        // Find Tutorial Pointer
        go = GameObject.Find("Tutorial Hand");
        TutorialHand = go.GetComponent<TutorialHand>();
        if (null == TutorialHand) Debug.LogError("Cannot find the tutorial hand!");
        // The tutorial hand stays hidden until SetTutorialPointer shows it.
        TutorialHand.gameObject.SetActive(false);

        // Doomwheeeeeeel
        _doomwheel = UnityEngine.Object.FindObjectOfType<Player>();
        if (null == _doomwheel)
        {
            Debug.LogError("Cannot find the Doomwheel!");
        }

        // Hide doomwheel by default
        _doomwheel.gameObject.SetActive(false);

        // Get rid of the watermark before we start
        oWatermark.gameObject.SetActive(false);
		
		// Connects the Tenjin SDK at startup; OnApplicationPause repeats the connection on every
		// resume.
		Tenjin tenjin = Tenjin.getInstance(TenjinKey);
		tenjin.Connect();

        // Cancelling every pending local notification first means each launch restarts the
        // reminder countdowns instead of adding more.
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
        // One params object serves all three reminders, with only Id, Delay and Message changed
        // between sends.
        Assets.SimpleAndroidNotifications.NotificationParams param = new Assets.SimpleAndroidNotifications.NotificationParams();
        param.LargeIcon = "app_icon";
        param.Title = Localization.Get("STR_GAME_NAME");
        param.Vibrate = false;

        // Three reminders are scheduled at 2, 5 and 9 days after launch, with ids 0, 1 and 2.
        param.Id = 0;
        param.Delay = TimeSpan.FromDays(2);
        param.Message = Localization.Get("STR_ONELINER_PLAYER_02");
        Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(param);

        param.Id = 1;
        param.Delay = TimeSpan.FromDays(5);
        param.Message = Localization.Get("STR_ONELINER_PLAYER_03");
        Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(param);

        param.Id = 2;
        param.Delay = TimeSpan.FromDays(9);
        param.Message = Localization.Get("STR_ONELINER_PLAYER_04");
        Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(param);

        // Notify OneSignal
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
        .HandleNotificationOpened(HandleNotificationOpened)
        .EndInit();

        // Notifications that arrive while the app is in focus are displayed as notifications.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    public void ClearSkybox()
    {
        // Resets the main camera's skybox to DefaultSkybox; used on the title screen and when
        // leaving a level.
        Camera.main.GetComponent<Skybox>().material = DefaultSkybox;
    }

    /// <summary>
    /// Stores the callback, then starts the parchment transition; the callback waits until EndFade
    /// is called.
    /// </summary>
    public void FadeToParchment(FadeCallback callback, bool showText = true)
    {
        fadeCallback = callback;
        Parchment.FadeToScrim(showText);
    }

    public void FadeFromParchment(FadeCallback callback)
    {
        fadeCallback = callback;
        Parchment.FadeFromScrim();
    }

    /// <summary>
    /// The field is cleared before invoking, so a callback that starts another fade keeps its newly
    /// stored callback instead of having it wiped afterwards.
    /// </summary>
    public void EndFade()
    {
        FadeCallback callback = fadeCallback;
        fadeCallback = null;
        if (null != callback) callback();
    }

    /// <summary>
    /// Fade callback used after starting or restarting a level: it sets InGame once the fade from
    /// black ends.
    /// </summary>
    private void FadeIsOverWeAreInGame()
    {
        currentState = State.InGame;
    }

    /// <summary>
    /// Fade callback that moves to whatever stateAfterLoading holds at that moment.
    /// </summary>
    private void FadeIsOverGoToMenu()
    {
        currentState = stateAfterLoading;
    }

    /// <summary>
    /// Same callback handling as FadeToParchment, but animating the cutout quad.
    /// </summary>
    public void FadeToBlack(FadeCallback callback, bool showText = true)
    {
        fadeCallback = callback;
        Cutout.AnimateToOpaque(showText);
    }

    public void FadeFromBlack(FadeCallback callback)
    {
        fadeCallback = callback;
        Cutout.AnimateToClear();
    }

    /// <summary>
    /// Looks up the parchment transition under the background camera and the cutout transition on
    /// the quad named "Quad cutout"; every fade method depends on both, so this runs on boot and
    /// again after InUnloadGame loads the blank scene. The parchment is left opaque.
    /// </summary>
    private void FindCameras()
    {
        Parchment = _backCamera.GetComponentInChildren<Transition>();
        Parchment.SetToOpaque();

        // Find the camera during function calling order
        GameObject go = GameObject.Find("Quad cutout");
        if (null == go) Debug.LogError("Unable to find the quad for cutout transitions!");

        Cutout = go.GetComponent<TransitionCutout>();
        if (null == Cutout) Debug.LogError("Unable to find the TransitionCutout script on the cutout quad!");
    }

    #region InBoot

    void InBoot_Start()
    {
        // Fade targets are found before anything can fade, and the frame screen is loaded once for
        // the frontend.
        FindCameras();
        SoundManager.SetMusic(SoundManager.MusicType.FRONTEND);
        SoundManager.PlayMusic();
        LoadForeground();
		ResetGlobalColors();
    }

    void InBoot_Update()
    {
         // Boot does all its work in Start, so the first update advances straight to
         // InDownloadConfig.
         MoveForward(null);
    }

    void InBoot_End()
    {
    }

    #endregion

    #region InDownloadConfig

    IEnumerator InDownloadConfig_Start()
    {
        // Re-enables input, which the MoveForward call that entered this state disabled.
        InputManager.EnableInputs();

        // Silent lookup: without a ConfigParser the tag "skip" jumps past versions and assets
        // straight to InStartManagers.
        ConfigParser config = GetConfigParser(true);
        if (null != config)
        {
            // The parser works asynchronously, and this state does not advance by itself after
            // starting it.
            config.StartDownloadAndParseAsync();
        }
        else
        {
            DebugLog("No ConfigParser found on boot: skipping directly to game!");
            MoveForward("skip");
        }

        yield break;
    }
    #endregion

    #region InDownloadVersions
    IEnumerator InDownloadVersions_Start()
    {
        // Without a VersionParser, "skip" is not a tag that MoveForward checks in this state, so
        // it falls to the else branch and moves to InDownloadAssets.
        VersionParser versionParser = GetVersionParser();
        if (null != versionParser)
        {
            versionParser.StartDownloadAndParseAsync();
        }
        else
        {
            Debug.LogWarning("No VersionParser found on boot: skipping directly to game!");
            MoveForward("skip");
        }

        yield break;
    } 
    #endregion

    #region InDownloadAssets
    IEnumerator InDownloadAssets_Start()
    {
        DownloadManager downloadManager = GetDownloadManager();
        if (null != downloadManager)
        {
			// With the flag set no download starts: the flag is cleared, and comparing pending
			// with cached downloads picks "reboot" when something must be fetched or "resume" to
			// return to the state saved in _lastBranch.
			if (checkForNewContent)
			{
				checkForNewContent = false;
	            if (downloadManager.IsDownloadRequired(GetVersionParser().PendingDownloads, GetVersionParser().CachedDownloads))
	            {
	                MoveForward("reboot");
	            }
	            else
	            {
	                MoveForward("resume");
	            }
			}
			else
            	downloadManager.StartAllDownloadsAsync(GetVersionParser().PendingDownloads, GetVersionParser().CachedDownloads);
        }
        else
        {
            // Here "skip" reaches the final else in MoveForward and continues boot at
            // InStartManagers.
            Debug.LogWarning("No DownloadManager found on boot: skipping directly to game!");
            MoveForward("skip");
        }
        yield break;
    } 
    #endregion

    #region InReboot

    void InReboot_Start()
    {
        // Loads the scene named Reboot; neither MoveForward nor MoveBackward has a case for
        // InReboot.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Reboot");
    }

    void InReboot_Update()
    {
        // Do nothing
    }

    void InReboot_End()
    {
    } 
    #endregion

    // Stuff in managers to init in this order
    List<BaseManager> _managers = null;

    #region InStartManagers
    IEnumerator InStartManagers_Start()
    {
        // Managers are initialized in list order; 14 is only the initial capacity, and four
        // managers are added.
        _managers = new List<BaseManager>( 14 );

		_managers.Add(TutorialManager.GetInstance()); // before missions
        _managers.Add(MapManager.GetInstance());
        _managers.Add(MissionManager.GetInstance());
		_managers.Add(PurchaseManager.GetInstance());

        // Every manager is started before advancing, and their work continues while
        // InProcessManagers polls them.
        for (int i = 0; i < _managers.Count; i++)
        {
            DebugLog("Initializing manager #" + i);
            _managers[i].BeginInitialization();
        }

        // Advances from within Start, so the polling is left to the next state.
        MoveForward(string.Empty);
        yield break;
    }
    #endregion

    #region InProcessManagers
    void InProcessManagers_Update()
    {
        // Counts the managers still processing on each frame; only a count of zero moves on, so
        // one manager that keeps processing holds boot in this state.
        int processingCount = 0;

        for (int j = 0; j < _managers.Count; j++)
        {
            if (_managers[j].IsProcessing())
            {
                processingCount++;
            }
        }

        if (0 == processingCount)
        {
            MoveForward(string.Empty);
        }
    }
    #endregion

    #region InFinalizeManagers

    IEnumerator InFinalizeManagers_Start()
    {
        // CompleteInitialization runs in the same order as BeginInitialization did.
        for( int i = 0; i < _managers.Count; i++ )
        {
            _managers[i].CompleteInitialization();
        }

        // Release resources
        _managers = null;

        yield break;
    }

    void InFinalizeManagers_Update()
    {
        // Finalization happens in Start, so the first update advances to the title, fading from
        // the parchment on the way.
        MoveForward( string.Empty );
    }

    #endregion

    #region InTitle

    void InTitle_Start()
    {
        // Clears any level skybox before the title screen shows.
        ClearSkybox();
        LoadScreen("Title");
        SoundManager.SetMusic(SoundManager.MusicType.FRONTEND);
        SoundManager.PlayMusic();
    }

    void InTitle_End()
    {
        // Each menu state pairs LoadScreen in _Start with UnloadScreen in _End, which keeps
        // CurrentScreen to one screen at a time.
        UnloadScreen();
    }
	
	#endregion
	
	#region InMainMenu
	
    void InMainMenu_Start()
    {
        LoadScreen("Main Menu");
        SoundManager.SetMusic(SoundManager.MusicType.FRONTEND);
        SoundManager.PlayMusic();
    }

    void InMainMenu_End()
    {
        UnloadScreen();
    }

    #endregion

    #region InMap

    void InMap_Start()
    {
        // From here MoveBackward returns to InMainMenu, while MoveForward takes either "store" or
        // a level name to load.
        LoadScreen("Mission Select");
    }

    void InMap_End()
    {
        UnloadScreen();
    }

    #endregion

    #region InLoadGame

    void InLoadGame_Start()
    {
        // Switches from frontend to in-game presentation: the frame screen is destroyed, the
        // in-game UI camera replaces the frontend one, and the background camera stops rendering.
        UnloadForeground();

        // Enter the game with the Game Camera
        _UICameraFE.gameObject.SetActive(false);
        _UICameraIG.gameObject.SetActive(true);
        // Anchors are recomputed after the UI camera swap.
        RootPanel.ResetAnchors();

        _backCamera.enabled = false;

        // GetBundleKey returns null, so this picks InLoadGameSceneLocal; a non-null key would run
        // the bundle chain of actors, props, obstacles and scene.
        LoadHUD();
        MoveForward(GetBundleKey(whereToBackup));
    }

    void InLoadGameSceneLocal_Start()
    {
        // Loads the level named by whereToBackup directly; the next update moves on to
        // InStartGameScene.
        GameLogic.GetInstance().LoadLevelScene(whereToBackup);
    }

    void InLoadGameSceneLocal_Update()
    {
        MoveForward(null);
    }

    /// <summary>
    /// Maps a level tag to a bundle key, and returns null for every input.
    /// </summary>
    string GetBundleKey(string whereTo)
    {
        return null;
    }
    

    void InLoadGameActors_Start()
    {
        // Drops the first five characters and lowercases the rest, so a whereToBackup of
        // "LevelMoon" requests "moon_actors"; a tag shorter than five characters throws.
        string levelName = whereToBackup.Substring(5).ToLower();
        BundleManager.GetInstance().RequestAllAsync(levelName + "_actors", AssetsSuccess, AssetsFailure);
    }

    void InLoadGameProps_Start()
    {
        // Same naming as the actors step, e.g. "LevelMoon" requests "moon_props".
        string levelName = whereToBackup.Substring(5).ToLower();
        BundleManager.GetInstance().RequestAllAsync(levelName + "_props", AssetsSuccess, AssetsFailure);
    }

    void InLoadGameObstacles_Start()
    {
        // Same naming again, e.g. "LevelMoon" requests "moon_obstacles".
        string levelName = whereToBackup.Substring(5).ToLower();
        BundleManager.GetInstance().RequestAllAsync(levelName + "_obstacles", AssetsSuccess, AssetsFailure);
    }

    void InLoadGameScene_Start()
    {
        string levelName = whereToBackup.Substring(5).ToLower();
        // The scene request also passes the full tag, e.g. "moon_scene" together with "LevelMoon".
        BundleManager.GetInstance().RequestSceneAsync(levelName + "_scene", whereToBackup, AssetsSuccess, AssetsFailure);
    }

    /// <summary>
    /// Shared completion handler for all four bundle states; each success advances one step along
    /// the chain.
    /// </summary>
    void AssetsSuccess(int id, string bundle, string file, UnityEngine.Object asset)
    {
	    Debug.Log("Assets load is successful for " + file);
        MoveForward("success");
    }
	
    /// <summary>
    /// Failure handler for the same requests; it also calls MoveForward, with the tag "error".
    /// </summary>
    void AssetsFailure(int id, string bundle, string file, string error)
    {
	    Debug.Log("Assets load failed for " + file + " with error " + error);
        MoveForward("error");
    }

    void InStartGameScene_Start()
    {
        // Runs once the level scene is present, whichever of the two paths loaded it.
        LoadTutorialPopupForLevel();

        SoundManager.SetMusic(SoundManager.MusicType.INGAME);
        SoundManager.PlayMusic();

        GameLogic.GetInstance().BeginLevel(_doomwheel);



        // The state stays InStartGameScene until the fade callback sets InGame, since MoveForward
        // has no transition from here.
        FadeFromBlack(FadeIsOverWeAreInGame);

    }
    #endregion

    #region InRestartGame

    void InRestartGame_Start()
    {
        // Resets and begins the level in place, without loading any scene or bundle.
        GameLogic.GetInstance().ResetLevel();

        SoundManager.PlayMusic();

        GameLogic.GetInstance().BeginLevel( _doomwheel );

        // Show HUD again
        ShowHUD();

        // Same ending as InStartGameScene: InGame is set by the fade callback.
        FadeFromBlack(FadeIsOverWeAreInGame);

    }

    #endregion

    #region InUnloadGame
    void InUnloadGame_Start()
    {
        DebugLog("InUnloadGame_Start");
        
        // Play is stopped and the mission cleared before the in-game camera and HUD are torn down.
        GameLogic.GetInstance().Stop();
        GameLogic.GetInstance().ClearMission();

        // Return to the frontend UI camera
        _UICameraFE.gameObject.SetActive(true);
        _UICameraIG.gameObject.SetActive(false);
        RootPanel.ResetAnchors();

        // The background camera resumes rendering, undoing InLoadGame.
        _backCamera.enabled = true;

        ClearSkybox();
        // Clears the pause flag, since the level may be left from InPause.
        _isPaused = false;
        UnloadHUD();
        _doomwheel.gameObject.SetActive(false);

        // Destroy the in-game screen
        UnloadScreen();

        // Restart the music
        SoundManager.SetMusic(SoundManager.MusicType.FRONTEND);
        SoundManager.PlayMusic();

        // Put us in an empty scene
        UnityEngine.SceneManagement.SceneManager.LoadScene("Blank");
        // The blank scene replaces the level content, and global shader values are reset so level
        // fog and tints do not carry into the menus.
        ResetGlobalColors();

        // Arms InUnloadGame_Update to run its one-time setup on the next update.
        _processed = false;
        
    }
	/// <summary>
	/// Guards InUnloadGame_Update so its setup runs once per unload.
	/// </summary>
	bool _processed = false;

    void InUnloadGame_Update()
    {
        // This will flip on the first updated frame after the load is done because we need to be outside of the
        // start callback.
        if (!_processed)
        {
            DebugLog("InUnloadGame_Update");
            // Fade targets are looked up again after the scene change, the frame screen removed in
            // InLoadGame is rebuilt, and the parchment is cleared because FindCameras leaves it
            // opaque.
            FindCameras();
            LoadForeground();
            Parchment.SetToClear();
            _processed = true;

            // Advances to stateAfterLoading, which is InMap after quitting from pause or backing
            // out of results.
            MoveForward(string.Empty);
        }
    }

    void InUnloadGame_End()
    {
        // Nothing to do here
    }

    #endregion

    /// <summary>
    /// Clears the pause flag and nothing else.
    /// </summary>
    void StartGame()
    {
        _isPaused = false;
    }

    /// <summary>
    /// Each screen or popup kind keeps its prefab and its instance in a pair of fields; loading the
    /// same kind twice overwrites the instance field, so only the newer instance is reachable by
    /// the matching unload.
    /// </summary>
    private GameObject DialoguePrefab = null;
    private GameObject DialogueScreen = null;
    private GameObject ForegroundPrefab = null;
    private GameObject ForegroundScreen = null;
    private GameObject HUDPrefab = null;
    private GameObject HUDScreen = null;
    /// <summary>
    /// CurrentScreen is the screen of the active menu or game state, shared by every LoadScreen
    /// call.
    /// </summary>
    private GameObject CurrentPrefab = null;
    private GameObject CurrentScreen = null;
    /// <summary>
    /// PopupScreen is shared by LoadPopup and LoadTutorial, so either unload destroys whichever of
    /// them was loaded last.
    /// </summary>
    private GameObject PopupPrefab = null;
    private GameObject PopupScreen = null;
    private GameObject MTXPrefab = null;
    private GameObject MTXScreen = null;
    private GameObject RateThisAppPrefab = null;
    private GameObject RateThisAppScreen = null;
    private GameObject SonyBonusPrefab = null;
    private GameObject SonyBonusScreen = null;

    #region ScreensAndSubmenus
    void LoadTutorialPopupForLevel()
    {
    }
    #endregion

    #region InGame

    /// <summary>
    /// Input is re-enabled here because the MoveForward calls that led into this state disabled it.
    /// </summary>
    void InGame_Start()
    {
        // Allow multiple input sources
        _UICameraIG.allowMultiTouch = true;

        // Enable input
        InputManager.EnableInputs();
    }

    void InGame_Update()
    {

    }

    void InGame_End()
    {
    }

    #endregion

    #region InPause

    /// <summary>
    /// Freezes scaled time; InPause_End restores a scale of 1 on any exit, including quitting to
    /// the map through InUnloadGame.
    /// </summary>
    void InPause_Start()
    {
        // Stop the game time!
        _isPaused = true;
        Time.timeScale = 0.0f;

        // Create pause game screen
        LoadScreen("Pause");
    }

    void InPause_End()
    {
        _isPaused = false;
        Time.timeScale = 1.0f;

        UnloadScreen();
    }
    #endregion

    #region InCooldown

    /// <summary>
    /// Seconds between finishing a level and showing the results screen.
    /// </summary>
    private const float CooldownDuration = 3f;
    private float _cooldownTime = 0f;

    void InCooldown_Start()
    {
        // Uses scaled time, e.g. finishing at Time.time 40 shows results once time passes 43.
        _cooldownTime = Time.time + CooldownDuration;
    }

    void InCooldown_Update()
    {
        if (Time.time > _cooldownTime)
        {
            // The comparison is strict, so the state advances on the first frame after the
            // deadline.
            MoveForward(null);
        }
    }

    void InCooldown_End()
    {
        // Kills are saved when leaving cooldown, before the results screen loads.
        GameLogic.GetInstance().SaveKills();
    }

    #endregion

    #region InResults

    void InResults_Start()
    {
        // Load results screen
        LoadScreen("Results");
        // The HUD is hidden, not destroyed; InRestartGame shows it again for a replay.
        HideHUD();
    }

    void InResults_Update()
    {
        // Nothing to do here
    }

    void InResults_End()
    {
        UnloadScreen();
    }
    #endregion

    #region InGacha

    void InGacha_Start()
    {
        // The HUD is hidden in the same way before the gacha screen loads.
        HideHUD();
        // Load gacha screen
        LoadScreen("Gacha Screen");
    }

    void InGacha_Update()
    {
        // Nothing to do here
    }

    void InGacha_End()
    {
        UnloadScreen();
    }
	
	#endregion
	
	#region InWorkshop

    void InWorkshop_Start()
    {
        LoadScreen("Workshop");
    }

    void InWorkshop_Update()
    {
        // Nothing to do here
    }

    void InWorkshop_End()
    {
        UnloadScreen();
    }
	
	#endregion
	
	#region InThings

    void InThingsMenu_Start()
    {
        LoadScreen("ThingsMenu");
    }
	
	void InThingsMenu_End()
    {
        UnloadScreen();
    }

    void InThings_Start()
    {
        LoadScreen("Things");
        // whereToBackup here holds the tag sent from InThingsMenu, which sets the kind of things
        // the screen lists.
        CurrentScreen.GetComponent<ScreenThings>().SetTypeOfThings(whereToBackup);
    }

    void InThings_End()
    {
        UnloadScreen();
    }
	
	#endregion
	
	#region InStore
	
    void InStore_Start()
    {
        LoadScreen("Store");
    }
	
	void InStore_End()
    {
        UnloadScreen();
    }
	
	#endregion

    #region InCharacter
    void InCharacter_Start()
    {
        LoadScreen("Character Screen");
    }

    void InCharacter_Update()
    {
        // Nothing to do here
    }

    void InCharacter_End()
    {
        UnloadScreen();
    }
    #endregion
	
	#region InOptions
	
    void InOptions_Start()
    {
        LoadScreen("Options");
    }

    void InOptions_Update()
    {
        // Nothing to do here
    }

    void InOptions_End()
    {
        UnloadScreen();
    }

    #endregion

    #region InHelp

    void InHelp_Start()
    {
        LoadScreen("Help");
    }

    void InHelp_Update()
    {
        // Nothing to do here
    }

    void InHelp_End()
    {
        UnloadScreen();
    }
    #endregion

    #region InLanguage

    void InLanguage_Start()
    {
        LoadScreen("Language");
    }

    void InLanguage_Update()
    {
        // Nothing to do here
    }

    void InLanguage_End()
    {
        UnloadScreen();
    }
    #endregion

    #region InCredits

    void InCredits_Start()
    {
        LoadScreen("Credits");
    }

    void InCredits_Update()
    {
        // Nothing to do here
    }

    void InCredits_End()
    {
        UnloadScreen();
    }
    #endregion

    /// <summary>
    /// Chooses the anchoring mode from the current state through InFrontend.
    /// </summary>
    void AnchorScreenToRoot(GameObject screen, UIPanel root)
    {
        AnchorScreenToRoot(screen, root, InFrontend());
    }

    /// <summary>
    /// Anchors the screen's UIWidget to the root panel, in NGUI's left, bottom, right, top order:
    /// in game with zero offsets, in the frontend with 50 on both bottom and top, which shifts the
    /// area up by 50 while keeping its height. A screen without a UIWidget is left unanchored with
    /// a warning.
    /// </summary>
    public static void AnchorScreenToRoot(GameObject screen, UIPanel root, bool frontend)
    {
        UIWidget widget = screen.GetComponent<UIWidget>();
        if (null != widget)
        {
            if (frontend == false)
            {
                widget.SetAnchor(root.gameObject, 0, 0, 0, 0);
            }
            else
            {
                widget.SetAnchor(root.gameObject, 0, 50, 0, 50);
            }
        }
        else
        {
            Debug.LogWarning("No UIWidget found in " + screen.name);
        }
    }

    #region HUD

    /// <summary>
    /// The HUD is instantiated only when none exists, so repeated loads reuse it; registering with
    /// GameLogic and showing it happen on every call.
    /// </summary>
    void LoadHUD()
    {
        // Connect HUD
        if (null == HUDScreen)
        {
            GameObject parent = RootPanel.gameObject;
            HUDPrefab = (GameObject)Resources.Load("UI/Prefabs/HUD", typeof(GameObject));
            HUDScreen = NGUITools.AddChild(parent, HUDPrefab);

            AnchorScreenToRoot(HUDScreen, RootPanel);
        }

        // Register HUD with GameLogic
        GameLogic.GetInstance().SetHUD(HUDScreen);

        // Show HUD
        ShowHUD();
    }

    /// <summary>
    /// Destroys the HUD and drops the prefab reference so UnloadUnusedAssets can release it; the
    /// next LoadHUD builds a fresh one.
    /// </summary>
    void UnloadHUD()
    {
        GameObject.Destroy(HUDScreen);
        HUDScreen = null;
        HUDPrefab = null;
        Resources.UnloadUnusedAssets();
    }

    void ShowHUD()
    {
        if (null != HUDScreen)
        {
            HUDScreen.SetActive(true);
        }
    }

    void HideHUD()
    {
        if (null != HUDScreen)
        {
            HUDScreen.SetActive(false);
        }
    }
    #endregion

    #region ScenesAndSubmenus
    /// <summary>
    /// Loads "UI/Prefabs/" plus the name from Resources, e.g. "Pause" loads UI/Prefabs/Pause, then
    /// parents it under RootPanel and anchors it.
    /// </summary>
    void LoadScreen(string prefab)
    {
        GameObject parent = RootPanel.gameObject;
        CurrentPrefab = (GameObject)Resources.Load("UI/Prefabs/" + prefab, typeof(GameObject));
        CurrentScreen = NGUITools.AddChild(parent, CurrentPrefab);

        AnchorScreenToRoot(CurrentScreen, RootPanel);
    }

    /// <summary>
    /// DestroyImmediate removes the screen within this call, before the next state's LoadScreen
    /// adds its own; the prefab reference is dropped before UnloadUnusedAssets runs.
    /// </summary>
    void UnloadScreen()
    {
        DestroyImmediate(CurrentScreen);
        CurrentPrefab = null;
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region Popup Dialogues
    /// <summary>
    /// Builds the popup on PopupPanel and passes title, message and button texts through as given,
    /// e.g. STR_ keys from MoveForward; the callback takes a bool, as CheckForUpdate and
    /// NewVersionResult do.
    /// </summary>
    public void LoadPopup(string title, string message, string yes, string no, GenPop.Type type, GenPop.GenPopCallback callback = null, bool addPraise = false)
    {
        GameObject parent = PopupPanel.gameObject;
        PopupPrefab = (GameObject)Resources.Load("UI/Prefabs/GenPop", typeof(GameObject));
        PopupScreen = NGUITools.AddChild(parent, PopupPrefab);

        AnchorScreenToRoot(PopupScreen, PopupPanel);
        GenPop screen = PopupScreen.GetComponent<GenPop>();
        screen.SetPopup(title, message, yes, no, type, addPraise);
        screen.SetCallback(callback);
    }

    public void UnloadPopup()
    {
        GameObject.Destroy(PopupScreen);
        PopupPrefab = null;
        Resources.UnloadUnusedAssets();
    }
	
	/// <summary>
	/// Shows the dialogue screen for the given name on PopupPanel and hands it the optional
	/// callback.
	/// </summary>
	public void LoadDialogue(string warlord, Action callback = null)
    {
        GameObject parent = PopupPanel.gameObject;
        DialoguePrefab = (GameObject)Resources.Load("UI/Prefabs/Dialogues", typeof(GameObject));
        DialogueScreen = NGUITools.AddChild(parent, DialoguePrefab);
        
        AnchorScreenToRoot(DialogueScreen, PopupPanel);
        ScreenDialogues screen = DialogueScreen.GetComponent<ScreenDialogues>();
        screen.SetStoryLine(warlord);
        screen.SetCallback(callback);
    }
    
    public void UnloadDialogue()
    {
        GameObject.Destroy(DialogueScreen);
        DialoguePrefab = null;
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region MTX
    public void LoadMTX()
    {
        GameObject parent = PopupPanel.gameObject;
        MTXPrefab = (GameObject)Resources.Load("UI/Prefabs/MTX", typeof(GameObject));
        MTXScreen = NGUITools.AddChild(parent, MTXPrefab);

        AnchorScreenToRoot(MTXScreen, PopupPanel);
    }

    public void UnloadMTX()
    {
        GameObject.Destroy(MTXScreen);
        MTXPrefab = null;
        Resources.UnloadUnusedAssets();
    }
    #endregion

	#region Tutorial
    /// <summary>
    /// Loads any prefab by name from UI/Prefabs into the popup slot shared with LoadPopup.
    /// </summary>
    public void LoadTutorial(string tutorial)
    {
        GameObject parent = PopupPanel.gameObject;
        PopupPrefab = (GameObject)Resources.Load("UI/Prefabs/" + tutorial, typeof(GameObject));
        PopupScreen = NGUITools.AddChild(parent, PopupPrefab);

        AnchorScreenToRoot(PopupScreen, PopupPanel);
    }
    
    /// <summary>
    /// Also clears the pause flag through DismissTutorial.
    /// </summary>
    public void UnloadTutorial()
    {
        GameObject.Destroy(PopupScreen);
        PopupPrefab = null;
        Resources.UnloadUnusedAssets();

        DismissTutorial();
    }
    #endregion

    #region Foreground
    /// <summary>
    /// The frame screen is loaded on boot and after unloading a level; the back button, title,
    /// splatter and currency helpers below go through it and do nothing, or warn, when it is
    /// absent.
    /// </summary>
    public void LoadForeground()
    {
        GameObject parent = RootPanel.gameObject;
        ForegroundPrefab = (GameObject)Resources.Load("UI/Prefabs/Frame", typeof(GameObject));
        ForegroundScreen = NGUITools.AddChild(parent, ForegroundPrefab);

        AnchorScreenToRoot(ForegroundScreen, RootPanel);
    }

    public void UnloadForeground()
    {
        GameObject.Destroy(ForegroundScreen);
        ForegroundPrefab = null;
        Resources.UnloadUnusedAssets();
    }
    #endregion
	
	#region Rate This App
    /// <summary>
    /// Same load pattern on PopupPanel, with its own prefab and instance fields.
    /// </summary>
    public void LoadRateThisApp()
    {
        GameObject parent = PopupPanel.gameObject;
        RateThisAppPrefab = (GameObject)Resources.Load("UI/Prefabs/RateThisApp", typeof(GameObject));
        RateThisAppScreen = NGUITools.AddChild(parent, RateThisAppPrefab);

        AnchorScreenToRoot(RateThisAppScreen, PopupPanel);
    }

    public void UnloadRateThisApp()
    {
        GameObject.Destroy(RateThisAppScreen);
        RateThisAppPrefab = null;
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region Sony Bonus
    /// <summary>
    /// Same load pattern on PopupPanel for this bonus popup, with its own fields.
    /// </summary>
    public void LoadSonyBonus()
    {
        GameObject parent = PopupPanel.gameObject;
        SonyBonusPrefab = (GameObject)Resources.Load("UI/Prefabs/SonyBonus", typeof(GameObject));
        SonyBonusScreen = NGUITools.AddChild(parent, SonyBonusPrefab);

        AnchorScreenToRoot(SonyBonusScreen, PopupPanel);
    }

    public void UnloadSonyBonus()
    {
        GameObject.Destroy(SonyBonusScreen);
        SonyBonusPrefab = null;
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region Flow Control

    /// <summary>
    /// Records the current state as the return point without PushBranch's check for an occupied
    /// slot; the "resume" tag in InDownloadAssets pops whatever was recorded.
    /// </summary>
    public void Mark()
    {
        _lastBranch = currentState;
    }

    public bool InGame()
    {
        return
            currentState != State.InGame && 
            currentState != State.InPause &&
            currentState != State.InTitle;
    }

    /// <summary>
    /// Set on entering InPause and cleared on leaving it, on unload, and by StartGame and
    /// DismissTutorial.
    /// </summary>
    bool _isPaused = false;

    public bool InPause()
    {
        return _isPaused;
    }

    /// <summary>
    /// True for every state outside level loading, play, pause, cooldown, results and restart;
    /// InUnloadGame counts as frontend.
    /// </summary>
    public bool InFrontend()
    {
        return
            State.InRestartGame != currentState &&
            State.InGame != currentState &&
            State.InPause != currentState &&
            State.InResults != currentState &&
            State.InCooldown != currentState &&
            State.InLoadGame != currentState && 
            State.InLoadGameActors != currentState && 
            State.InLoadGameProps != currentState && 
            State.InLoadGameObstacles != currentState && 
            State.InLoadGameScene != currentState && 
            State.InLoadGameSceneLocal != currentState && 
            State.InStartGameScene != currentState;
    }

    /// <summary>
    /// Saves the current state for a later PopBranch; a second push before a pop logs an error and
    /// overwrites the first, so only the newest return point survives.
    /// </summary>
    private void PushBranch()
    {
        if( _lastBranch != State.Invalid )
        {
            Debug.LogError( "Cannot push more than one branch! The game will not know where to return when coming back." );
        }

        _lastBranch = currentState;
    }

    /// <summary>
    /// Returns the saved state and empties the slot; with nothing saved it logs and returns
    /// Invalid, which then becomes the caller's new state.
    /// </summary>
    private State PopBranch()
    {
        State returnState = _lastBranch;

        if( returnState == State.Invalid )
        {
            Debug.LogError( "No branch to pop!" );
        }

        _lastBranch = State.Invalid;

        return returnState;
    }

    // Move to the next state in the sequence.
    // If you add states to the enum that don't follow the typical direction,
    // you will have to modify this function to add transition edges.
    //
    // This function is public because the buttons which move us forward and backward
    // are serialized elements that cannot call private functions.
    public void MoveForward( string whereTo )
    {
        // Input is disabled on every call, even when the tag matches no branch and the state stays
        // the same; states such as InDownloadConfig and InGame turn it back on.
        InputManager.DisableInputs();
        DebugLog("Move forward from " + currentState);

        // Automatically determine next state
        switch (currentState)
        {
            case State.InBoot:
                currentState = State.InDownloadConfig;
                break;

            // "skip" bypasses versions and assets; otherwise the config's blacklist and
            // new-version flags are checked before continuing.
            case State.InDownloadConfig:
                if (whereTo == "skip")
                {
                    currentState = State.InStartManagers;
                }
				else if (ConfigParser.GetInstance().Blacklist)
				{
                    // A blacklisted client only gets a popup: the state does not change, and the
                    // popup callback opens the update page.
                    DebugLog("BlackList");
					GetInstance().LoadPopup("STR_BLACKLIST_TITLE", "STR_BLACKLIST_MESSAGE", "STR_OK", null, GenPop.Type.RED, CheckForUpdate);	
				}
                else if (ConfigParser.GetInstance().NewVersion)
                {
                    // A newer version prompts yes or no; NewVersionResult either opens the update
                    // page or sets InDownloadVersions directly.
                    DebugLog("NewVersion");
					GetInstance().LoadPopup("STR_NEW_VERSION_TITLE", "STR_NEW_VERSION_MESSAGE", "STR_YES", "STR_NO", GenPop.Type.GREEN, NewVersionResult);	
				}
                else
                {
                    DebugLog("Go to InDownloadVersions");
                    currentState = State.InDownloadVersions;
                }
                break;

            case State.InDownloadVersions:
                if (whereTo == "retry")
                {
                    currentState = State.InReboot;
                }
                else
                {
                    currentState = State.InDownloadAssets;
                }
                break;

            // "reboot" and "retry" both load the Reboot scene, "resume" returns to the saved
            // branch, and any other tag, including "skip" and null, continues boot at
            // InStartManagers.
            case State.InDownloadAssets:
                if (whereTo == "reboot")
                {
                    currentState = State.InReboot;
                }
                else if (whereTo == "resume")
                {
                    currentState = PopBranch();
                }
                else if (whereTo == "retry")
                {
                    currentState = State.InReboot;
                }
                else
                {
                    currentState = State.InStartManagers;
                }
                break;

            case State.InStartManagers:
                // Manager init/process/done states
                currentState = State.InProcessManagers;
                break;

            case State.InProcessManagers:
                currentState = State.InFinalizeManagers;
                break;

            case State.InFinalizeManagers:
                // The parchment left opaque by FindCameras fades away, with no callback, as the
                // title appears; the client version is stored under "Client".
                FadeFromParchment(null);
                PlayerPrefs.SetString("Client", Version.Full);

                currentState = State.InTitle;
                break;

            case State.InTitle:
                // Title screen or something.
                // Could use a loading screen after this, I guess. Or keep going from here.
                currentState = State.InMainMenu;

                break;

            // Tags are "options", "missions", "workshop", "collection" and "store"; any other tag
            // leaves the state unchanged. Only the store trip pushes a branch, which MoveBackward
            // from InStore pops.
            case State.InMainMenu:
                // Main select
                if (whereTo == "options")
                {
                    currentState = State.InOptions;
                }
                else if (whereTo == "missions")
                {
                    ScreenMissionSelect.FromLoadingScreen = false;
                    currentState = State.InMap;
                }
                else if (whereTo == "workshop")
                {
                    currentState = State.InWorkshop;
                }
                else if (whereTo == "collection")
                {
					currentState = State.InThingsMenu;
                }
                else if (whereTo == "store")
                {
                    PushBranch();
                    currentState = State.InStore;
                }
                break;

            case State.InThingsMenu:
                 // Any tag is accepted and kept as the kind of things to list.
                 whereToBackup = whereTo;
                 currentState = State.InThings;
                break;

            // "store" pushes InMap as the return point; every other tag is taken as a level name
            // and starts loading it.
            case State.InMap:
                if (whereTo == "store")
                {
                    PushBranch();
                    currentState = State.InStore;
                }
                else
                {
                    whereToBackup = whereTo;
                    currentState = State.InLoadGame;
                }
                break;

            // A null key loads the level scene locally; otherwise the bundle states run in order.
            case State.InLoadGame:
                if (whereTo == null)
                {
                    // Load the scene locally
                    currentState = State.InLoadGameSceneLocal;
                }
                else
                {
                    // Load the scene from CDN
                    currentState = State.InLoadGameActors;
                }
                break;

            case State.InLoadGameSceneLocal:
                currentState = State.InStartGameScene;
                break;

            case State.InLoadGameActors:
                currentState = State.InLoadGameProps;
                break;

            case State.InLoadGameProps:
                currentState = State.InLoadGameObstacles;
                break;

            case State.InLoadGameObstacles:
                currentState = State.InLoadGameScene;
                break;

            case State.InLoadGameScene:
                currentState = State.InStartGameScene;
                break;

            // No transition here: the fade callback started in InStartGameScene_Start moves to
            // InGame.
            case State.InStartGameScene:
                // Last step from environment loading
                break;

            // stateAfterLoading must be set before entering InUnloadGame; both shown entry points
            // set it to InMap.
            case State.InUnloadGame:
                currentState = stateAfterLoading;
                break;

            // "results" goes through the 3-second cooldown first; OnApplicationFocus sends "pause"
            // when the app loses focus.
            case State.InGame:
                if (whereTo == "results")
                {
                    // Finishing level
                    currentState = State.InCooldown;
                }
                else if (whereTo == "pause")
                {
                    // Pause the game
                    currentState = State.InPause;
                }
                else if (whereTo == "restart")
                {
                    stateAfterLoading = State.InGame;
                    currentState = State.InRestartGame;
                }
                break;

            // "level" quits through InUnloadGame to the map, telling the mission screen it came
            // from loading; "restart" replays without unloading.
            case State.InPause:
                if (whereTo == "level")
                {
                    // Flow the game back to the mission select page
                    ScreenMissionSelect.FromLoadingScreen = true;
                    stateAfterLoading = State.InMap;
                    currentState = State.InUnloadGame;
                }
                else if (whereTo == "restart")
                {
                    stateAfterLoading = State.InGame;
                    currentState = State.InRestartGame;
                }
                break;

            case State.InCooldown:
                // Delay between gameplay and gameover
                currentState = State.InResults;
                break;

            case State.InResults:
                // This is just for replaying the level. Moving to the mission select
                // page is done with the MoveBackward function.
                stateAfterLoading = State.InGame;
                currentState = State.InRestartGame;
                break;

            // Credits and help push InOptions as a branch, while language does not.
            case State.InOptions:
                if (whereTo == "language")
                {
                    currentState = State.InLanguage;
                }
                else if (whereTo == "credits")
                {
                    PushBranch();
                    currentState = State.InCredits;
                }
                else if (whereTo == "help")
                {
                    PushBranch();
                    currentState = State.InHelp;
                }
                break;

			
			
            // States without forward edges, such as InReboot and the side screens, only log an
            // error here.
            default:
                Debug.LogError("Invalid move forward from " + currentState.ToString());
                break;

        }
    }

    // Move to the previous state
    public void MoveBackward()
    { 
        // Disables input like MoveForward, even for states with no backward edge.
        InputManager.DisableInputs();

        switch (currentState)
        {
            case State.InMainMenu:
                currentState = State.InTitle;
                break;
            case State.InMap:
                currentState = State.InMainMenu;
                break;
            case State.InOptions:
                currentState = State.InMainMenu;
                break;
            // Character, credits and store return to the saved branch, e.g. a store trip started
            // from the map returns to InMap.
            case State.InCharacter:
                currentState = PopBranch();
                break;
            case State.InHelp:
                currentState = State.InOptions;
                break;
			case State.InLanguage:
                currentState = State.InOptions;
                break;
			case State.InCredits:
                currentState = PopBranch();
                break;
					
            case State.InPause:
                currentState = State.InGame;
                break;
			
			case State.InWorkshop:
                currentState = State.InMainMenu;
                break;
			
			case State.InThingsMenu:
                currentState = State.InMainMenu;
                break;
			
			case State.InThings:
                currentState = State.InThingsMenu;
                break;
			case State.InStore:
                // Leaving the store resets the mission screen flag before returning.
                ScreenMissionSelect.FromLoadingScreen = false;
                currentState = PopBranch();
                break;

            // Results back out to the map through InUnloadGame.
            case State.InResults:
                // Flow the game back to the mission select page
                ScreenMissionSelect.FromLoadingScreen = true;
                stateAfterLoading = State.InMap;
                currentState = State.InUnloadGame;
                break;

            default:
                Debug.LogError("Invalid move backward from " + currentState.ToString());
                break;
        }
    }

    #endregion

    #region Tutorial / Dialogue
    public void DismissTutorial()
    {
        _isPaused = false;
    }
    #endregion

    #region Coordinates

    public Vector2 TransformScreenPositionToUIScreenPosition(Vector2 screenPos, bool ingame)
    {
        // ingame picks the UI camera that converts; the Vector2 screen position becomes a Vector3
        // with z 0, and the returned Vector2 drops the world z.
        UICamera camera = ingame ? _UICameraIG : _UICameraFE;

        Vector3 worldPos = camera.GetComponent<Camera>().ScreenToWorldPoint(screenPos);
        return worldPos;
    }

    public Vector3 TransformGameWorldPositionToUIScreenPosition(Vector3 worldPos, bool ingame)
    {
        UICamera camera = ingame ? _UICameraIG : _UICameraFE;

        Vector3 screenPos = _gameCamera.WorldToScreenPoint(worldPos);
        // Depth is replaced by the local z of the world origin as seen from the UI camera, so the
        // result lies at that depth rather than at the game camera's.
        screenPos.z = camera.transform.InverseTransformPoint(Vector3.zero).z;
        return camera.GetComponent<Camera>().ScreenToWorldPoint(screenPos);
    }

    /// <summary>
    /// The input is a UI-space position. It goes UI world to screen,
    /// then screen to game world, and the z of the intermediate value sets the game-world depth.
    /// </summary>
    public Vector3 TransformUIScreenPositionToWorldPosition(Vector3 uiWorldPos, bool ingame)
    {
        UICamera camera = ingame ? _UICameraIG : _UICameraFE;

        Vector3 screenPoint = camera.GetComponent<Camera>().WorldToScreenPoint(uiWorldPos);
        return _gameCamera.ScreenToWorldPoint(screenPoint);
    }

    #endregion

    #region Foreground Screen Support

    public void SetSplatter(bool show)
    {
        if (null != ForegroundScreen)
        {
            ForegroundScreen.GetComponent<ScreenFrame>().RandomizeSplatters(show);
        }
    }

    public void SetScreenTitle(string key)
    {
        if (null != ForegroundScreen)
        {
            ForegroundScreen.GetComponent<ScreenFrame>().SetTitle(key);
        }
    }

    public void SetCurrencyBar(bool on)
    {
        if ( null != ForegroundScreen )
        {
            ForegroundScreen.GetComponent<ScreenFrame>().SetCurrency(on);
        }
    }

    #endregion

    #region Tutorial Hand
    public void ClearTutorialPointer()
    {
        TutorialHand.gameObject.SetActive(false);
    }
	
	/// <summary>
	/// Default circle offset handed to the tutorial hand.
	/// </summary>
	private const float k_tutorialHandCircleOffset = -50.0f;

    public void SetTutorialPointer(Vector2 position, Vector2 offset, float xscale, float circleOffset = k_tutorialHandCircleOffset )
    {
        TutorialHand.gameObject.SetActive(true);
        // Position is set in world space first, then the offset is added in local space; an xscale
        // of -1 mirrors the hand.
        TutorialHand.transform.position = position;
        Vector3 localPos = TutorialHand.transform.localPosition;
        localPos.x += offset.x;
        localPos.y += offset.y;
        TutorialHand.transform.localPosition = localPos;

        TutorialHand.transform.localScale = new Vector3(xscale, 1, 1);
        TutorialHand.SetCircleOffset(circleOffset);
    }

    public void SetTutorialToBack()
    {
        Vector2 pos = Vector2.zero;
        Vector2 offset = Vector2.zero;
        // Goes through GetInstance; the back button position comes with an x offset of 70.
        GetInstance().GetBackButtonPosition(out pos, out offset);
        GetInstance().SetTutorialPointer(pos, offset, 1.0f, k_tutorialHandCircleOffset);
    }
    #endregion

    /// <summary>
    /// Hands the screen and whether it shows a back button to the frame screen; without a frame it
    /// only warns.
    /// </summary>
    public void RegisterBackButton(ScreenBase target, bool hasBack)
    {
        if (null != ForegroundScreen)
        {
            ForegroundScreen.GetComponent<ScreenFrame>().RegisterBackButton(target, hasBack);
        }
        else
        {
            Debug.LogWarning("Trying to register a back button with no foreground screen");
        }
    }

    public void GetBackButtonPosition(out Vector2 pos, out Vector2 offset)
    {
        // Both outputs default to zero, so callers get the origin when no frame exists.
        pos = Vector2.zero;
        offset = Vector2.zero;
        if (null != ForegroundScreen)
        {
            pos = ForegroundScreen.GetComponent<ScreenFrame>().GetBackButtonPosition();
            offset.x = 70; // arbitrary pixels to put the hand directly on the arrow itself
        }
        else
        {
            Debug.LogWarning("Trying to get the position of a back button with no foreground screen");
        }
    }

    #region New Versions!

    void CheckForUpdate(bool value)
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
    }
	
	void NewVersionResult(bool value)
	{
		// true opens the update page; false continues boot by setting InDownloadVersions directly
		// rather than through MoveForward.
		if (value)
		{
			CheckForUpdate(true);
		}
		else
		{
	        currentState = State.InDownloadVersions;
		}
	}

    #endregion

    #region Logging
    /// <summary>
    /// Empty body, so DebugLog messages produce no output.
    /// </summary>
    void DebugLog(string message)
    {
    }
    #endregion

    void OnDestroy()
    {
		// Global shader values outlive this object, so they are reset when it is destroyed.
		ResetGlobalColors();
    }

    /// <summary>
    /// Restores the shader globals to neutral: fog distance 0.01, with white fog, environment and
    /// mist colors.
    /// </summary>
    void ResetGlobalColors()
    {
        Shader.SetGlobalFloat("_FogDistance", 0.01f);
        Shader.SetGlobalColor("_FogColor", Color.white);
        Shader.SetGlobalColor("_EnvironmentColor", Color.white);
        Shader.SetGlobalColor("_EnvironmentMistColor", Color.white);
    }

    protected void OnApplicationFocus(bool focus)
    {
        // Only outside the editor and only from InGame: losing focus sends "pause", which enters
        // InPause and freezes time.
        if (Application.isEditor == false)
        {
            if (focus == false)
            {
                if (currentState == State.InGame)
                {
                    MoveForward("pause");
                }
            }
        }
    }

    /// <summary>
    /// Called when the app is paused or resumed.
    /// Reconnects Tenjin when the app is resumed.
    /// </summary>
    /// <param name="pauseStatus"></param>
    private void OnApplicationPause(bool pauseStatus)
    {

        if (pauseStatus)
        {

        }
        else
        {
            // Enable Tenjin now that we're enabled again.
            Tenjin tenjin = Tenjin.getInstance(TenjinKey);
            tenjin.Connect();
        }
    }

    #region Static methods for OneSignal
    // Called when a notification is opened.
    // The name of the method can be anything as long as the signature matches.
    // Method must be static or this object should be marked as DontDestroyOnLoad
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {

    }
    #endregion
}
