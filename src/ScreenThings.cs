/*
 * Shows a browsable list of things in one category, with a rotatable 3D preview of the selected
 * one. SetTypeOfThings starts it: Populate builds one button per matching non-dev thing and
 * selects the first, and each button later calls SetThing with its button and definition indexes.
 * SetThing loads the prefab from Resources at once or from a bundle asynchronously, and
 * AssetsSuccess, then Spawn1Success and Spawn2Success in turn, build the preview. Each callback
 * drops results whose id no longer matches _thingRequest. An orthographic camera renders into a
 * render texture shown by oRender, dragging rotates oDisplayBase, and _timer drives a delayed
 * tutorial step.
 */
using UnityEngine;
using System;

public class ScreenThings : ScreenBase
{

    // Components
    public UILabel oThingName;
    public UILabel oActualName;
    public UILabel oNumKilled;
    public UIScrollView oScrollView;
    public UITable oTable;
    public UIWidget oScrollStarter;
    public UIWidget oScrollEnder;
    public GameObject oButtonPrefab;

    public Camera oOrthoCamera;
    public UITexture oRender;
    public GameObject oDisplayBase;

    // Members
    private RenderTexture _rt = null;
    private string _typeOfThings;
    /// <summary>
    /// Definition index of the previewed thing; Populate sets it to -1 so its first SetThing call
    /// never returns early.
    /// </summary>
    private int _currentThingIndex;
    private GameObject _currentThing;
    private Things _thingDef;
    /// <summary>
    /// Sized to the whole definition list but filled only up to the number of matching things, so
    /// the later slots stay null.
    /// </summary>
    private GameObject[] _buttons;

    /// <summary>
    /// Last sampled touch position, replaced every frame while touching so rotation follows
    /// movement since the previous frame.
    /// </summary>
    private Vector2 _touchStart;
    private bool _touching;

    /// <summary>
    /// Degrees of yaw per pixel of horizontal drag.
    /// </summary>
    private const float _dragMult = 0.5f;


    // Assets Loader Stuff

    private string spawnA;
    private GameObject spawnAgo;
    private string spawnB;
    private GameObject spawnBgo;
    // Id of the latest load for the selected thing; a load asked for before it is dropped.
    private int _thingRequest;


    // Tutorial Stuff
    private float _timer = 0f;
    const float DELAY = 4f;



    protected override void Start()
    {
        base.Start();

        // Dynamic textures

        int width = (int)(Device.ResolutionFactor * oRender.width);
        int height = (int)(Device.ResolutionFactor * oRender.height);

        _rt = new RenderTexture(width, height, 32);

        if(_rt == null)
        {
            Debug.LogError("Unable to instantiate render texture for UI");
        }

        // The camera draws into the texture and the widget displays it, which is how the 3D
        // preview appears inside the UI.
        oOrthoCamera.targetTexture = _rt;
        oRender.mainTexture = _rt;

        // Is right-to-left?

        FontStyle style = ScreenLanguage.LanguageFontStyle(Localization.language);

        oThingName.fontStyle = style;
        oActualName.fontStyle = style;
        oNumKilled.fontStyle = style;
    }


    void Update()
    {
        // Comparing with the previous frame finds the first frame of a touch, where the start is
        // set to the current position so diff is zero and the model does not jump.
        bool wasTouching = _touching;
        _touching = InputManager.GetInstance().Touching;

        if(_touching)
        {
            Vector2 touchEnd = InputManager.GetInstance().TouchPosition;

            if(!wasTouching)
            {
                _touchStart = touchEnd;
            }

            // Example: a finger moving 40 pixels right in one frame gives diff.x of -40 and a yaw
            // of -20 degrees.
            Vector2 diff = _touchStart - touchEnd;

            oDisplayBase.transform.Rotate(new Vector3(0f, diff.x * _dragMult, 0f));

            _touchStart = touchEnd;
        }

        // Polls only while a tutorial delay is pending; RefreshTutorial fires the step once
        // Time.time passes _timer.
        if(_timer > 0f)
        {
            RefreshTutorial();
        }
    }

    protected override void FinishAnimatingOut()
    {
        UIController.GetInstance().ClearTutorialPointer();

        // Restore outline

        Shader.SetGlobalColor("_EnvironmentColor", Color.white);

        base.FinishAnimatingOut();
    }


    protected override void FinishAnimatingIn()
    {
        // Show dialogue

        string dialogue = TutorialManager.GetInstance().GetDialogue("mainmenu");

        if(dialogue != null)
        {
            Debug.Log("Dialogue is " + dialogue);

            // DialogueCallback is handed over so that the tutorial check runs again when the
            // dialogue calls back.
            UIController.GetInstance().LoadDialogue(dialogue, DialogueCallback);
        }
        else
        {
            Debug.Log("Dialogue is null!");
        }

        base.FinishAnimatingIn();
    }
    

    private void DialogueCallback()
    {
        RefreshTutorial();
    }

    private void Populate()
    {
        _thingDef = Things.Load();

        // Create all buttons

        _buttons = new GameObject[_thingDef.list.Length];

        int buttonCount = 0;
        int firstIndex = -1;
        int firstButtonIndex = -1;

        oScrollView.ResetPosition();
		// With -1 here, the SetThing call below always loads the first thing instead of returning
		// as already shown.
		_currentThingIndex = -1;

        // Default to showing ??? that hasn't been entered

        oThingName.text = "??????";
        oActualName.text = "(???)";
        oNumKilled.text = string.Empty;

        // The scroll starter is parented before the buttons are added and the ender after them, so
        // the two bracket the buttons among the table's children.
        oScrollStarter.transform.parent = oTable.transform;

        // Count the number of buttons that match section

        for(int i=0; i < _thingDef.list.Length; i++)
        {
            Things.ThingInfo thing = _thingDef.list[i];

            if(thing.devOnly)
                continue; // Don't show this thing

            if(thing.Category == _typeOfThings)
            {
                string name = Localization.Get(thing.Name);

                _buttons[buttonCount] = NGUITools.AddChild(oTable.gameObject, oButtonPrefab);

                ThingItem script = _buttons[buttonCount].GetComponent<ThingItem>();

                int nKills = GameState.GetInstance().GetNumKills(thing.Id);

                // A thing with no kills stays locked and its button shows the masked name.
                if(nKills == 0)
                {
                    name = "??????";
                }

                // The button keeps both its own slot and the definition index so it can pass them
                // back to SetThing.
                script.SetInfo(name, this, oTable, buttonCount, i);

                // Regardless of whether it is locked or not we set up the first

                if(firstIndex < 0)
                {
                    firstIndex = i;
                    firstButtonIndex = buttonCount;
                }

                buttonCount++;
            }
        }

        // Align things

        oScrollEnder.transform.parent = oTable.transform;

        oScrollView.ResetPosition();
        SetThing(firstButtonIndex, firstIndex);

        // SetThing clears every checkmark, so the first button's checkmark is switched on only
        // after it returns.
        _buttons[firstButtonIndex].GetComponent<ThingItem>().oCheckmark.gameObject.SetActive(true);

        TutorialManager.GetInstance().EnterThings(_typeOfThings);

    }

    public void SetTypeOfThings(string things)
    {
        _typeOfThings = things;

        Populate();

        RefreshTutorial();
    }

    public void SetThing(int buttonIndex, int definitionIndex)
    {
        DebugLog("SetThing " + _currentThingIndex + " " + definitionIndex);

        // Update checkmarks in all objects

        for(int i=0; i<_buttons.Length; i++)
        {
            if(_buttons[i] != null)
            {
                _buttons[i].GetComponent<ThingItem>().UnselectThing();
            }
        }

        if(_currentThingIndex == definitionIndex)
            return; // Already on this one

        // Destroy old version first

		if(_currentThing != null)
		{
			GameObject.Destroy(_currentThing);
		}

        // Same buttons but generate new thing

        Things.ThingInfo info = _thingDef.list[definitionIndex];

        // Bundled things load asynchronously, and the returned id becomes the one AssetsSuccess
        // accepts. Others load from Resources and go through AssetsSuccess at once with id 0,
        // which matches because _thingRequest is set to 0 first.
        if(!string.IsNullOrEmpty(info.Bundle))
        {
            _thingRequest = BundleManager.GetInstance().RequestAsync(info.Bundle, info.Prefab, typeof(GameObject), AssetsSuccess, AssetsFailure);
        }
        else
        {
            GameObject g = Resources.Load<GameObject>(info.Prefab);

            if(g == null)
            {
                Debug.LogWarning("Unable to load prefab " + info.Prefab);
            }

            _thingRequest = 0;
            AssetsSuccess(0, null, info.Prefab, g);
        }


        // Labels are updated right away, even before an asynchronous load has finished.
        UpdateInfo(info);

		_currentThingIndex = definitionIndex;

        RefreshTutorial();
    }


    void AssetsSuccess(int id, string bundle, string file, UnityEngine.Object asset)
    {
        Debug.Log("Assets load is successful for " + file);

        if(id != _thingRequest)
            return; // Another thing was selected since

        GameObject go = asset as GameObject;

        // Only prefabs carrying a ThingTracker are shown; it supplies the offset, yaw and camera
        // size for the preview.
        ThingTracker tracker = go.GetComponentInChildren<ThingTracker>();

        if(tracker == null)
        {
            Debug.LogWarning("Missing ThingTracker on " + file);
        }
        else
        {
            _currentThing = GameObject.Instantiate(go);

            _currentThing.transform.parent = oDisplayBase.transform;
            _currentThing.transform.localPosition = tracker.Offset;
            _currentThing.transform.localRotation = Quaternion.Euler(0f, tracker.Rotation, 0f);
            
            // The turntable is reset to a -60 degree yaw for each new thing, undoing any drag
            // rotation.
            oDisplayBase.transform.localRotation = Quaternion.Euler(0f, -60f, 0f);

            oOrthoCamera.orthographicSize = tracker.OrthoSize;

            ObjectSpawn so = _currentThing.GetComponent<ObjectSpawn>();

            if(so != null)
            {
                // Resources loads arrive with a null bundle, so their spawner prefabs are already
                // linked and spawn at once.
                if(string.IsNullOrEmpty(bundle))
                {
                    // It's baked in
                    so.SpawnObjects(null, true);

                }                  
                else
                {
                    // Need to fetch other assets

                    if(so.Spawners.Length > 0)
                    {
                        spawnA = so.Spawners[0].oPrefab.name;
                    }
                    
                    if(so.Spawners.Length > 1)
                    {
                        spawnB = so.Spawners[1].oPrefab.name;
                    }

                    // The spawner prefabs are fetched in sequence: Spawn1Success requests the
                    // second, if any, and the last one spawns once all are set.
                    _thingRequest = BundleManager.GetInstance().RequestAsync(bundle, spawnA, typeof(GameObject), Spawn1Success, AssetsFailure);
                }
            }
        }    
    }

    void AssetsFailure(int id, string bundle, string file, string error)
    {
        // Only logs; the preview stays empty and the labels already set by SetThing remain.
        Debug.Log("Assets load failed for " + file + " with error " + error);
    }

    void Spawn1Success(int id, string bundle, string file, UnityEngine.Object asset)
    {
        if(id != _thingRequest)
            return; // Another thing was selected since

        spawnAgo = asset as GameObject;

        ObjectSpawn so = _currentThing.GetComponent<ObjectSpawn>();

        // Swaps the spawner's prefab reference for the asset loaded from the bundle before
        // anything spawns.
        so.Spawners[0].oPrefab = spawnAgo;

        if(so.Spawners.Length > 1)
        {
            _thingRequest = BundleManager.GetInstance().RequestAsync(bundle, spawnB, typeof(GameObject), Spawn2Success, AssetsFailure);
        }
        else
        {
            // With a single spawner the chain ends here.
            so.SpawnObjects(null, true);
        }
    }


    void Spawn2Success(int id, string bundle, string file, UnityEngine.Object asset)
    {
        if(id != _thingRequest)
            return; // Another thing was selected since

        spawnBgo = asset as GameObject;

        ObjectSpawn so = _currentThing.GetComponent<ObjectSpawn>();

        so.Spawners[1].oPrefab = spawnBgo;

        // Both spawner prefabs are set now, so spawning can happen, and the held references are
        // then released.
        so.SpawnObjects(null, true);

        spawnAgo = null;
        spawnBgo = null;
    }


    private int GetNumKills(string id)
    {
        return GameState.GetInstance().GetNumKills(id);
    }

    private void UpdateInfo(Things.ThingInfo info)
    {
        int numKills = GetNumKills(info.Id);

        if(_currentThing != null)
        {
            _currentThing.SetActive(true);
        }

        oThingName.text = Localization.Get(info.Name);
        oActualName.text = "( " + Localization.Get(info.DescriptionForStandaloneUse) + " )";

        // Example: 1 kill gives "1" plus STR_KILLED and 5 kills give "5" plus STR_KILLED_PLURAL;
        // zero or fewer masks all labels and turns the global environment colour black.
        if(numKills == 1)
        {
            oNumKilled.text = numKills + " " + Localization.Get("STR_KILLED");

            Shader.SetGlobalColor("_EnvironmentColor", Color.white);
        }
        else if(numKills > 1)
        {
            oNumKilled.text = numKills + " " + Localization.Get("STR_KILLED_PLURAL");

            Shader.SetGlobalColor("_EnvironmentColor", Color.white);
        }
        else
        {
            oThingName.text = "??????";
            oActualName.text = "(???)";
            oNumKilled.text = "???";

            Shader.SetGlobalColor("_EnvironmentColor", Color.black);
        }
    }


    private void RefreshTutorial()
    {
        // With _timer at 0 the first call schedules the step DELAY seconds ahead. For example, at
        // Time.time 10 the step fires after 14: it sets _timer to -1 and calls SetTutorialToBack,
        // after which neither this branch nor Update's poll runs again.
        if(TutorialManager.GetInstance().PointToExitThings() && _timer == 0f)
        {
            _timer = Time.time + DELAY;
        }
        else if(TutorialManager.GetInstance().PointToExitThings() && _timer > 0f && _timer < Time.time)
        {
            _timer = -1f; // disable this

            // Continue 

            UIController.GetInstance().SetTutorialToBack();

            oScrollView.movement = UIScrollView.Movement.Vertical;
        }
        else
        {
            oScrollView.movement = UIScrollView.Movement.Vertical;
        }
    }

    /// <summary>
    /// Discards its message, so the call in SetThing prints nothing.
    /// </summary>
    private void DebugLog(string message)
    {
    }
    
}
