using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Drives a map of buyable regions plus a mission popup that grows from 80 to 568 pixels high and
/// then fades its contents in; closing runs the same steps in reverse.
/// </summary>
public class ScreenMissionSelect : ScreenBase {
	
	/// <summary>
	/// Values only gate behaviour by equality, so their numbers carry no order or meaning.
	/// </summary>
	private enum Stage {
		INVALID = -1,
		WAIT_FOR_SCROLLVIEW = 0,
		ANIMATION_DONE_NOT_MAP = 1,
		INSCREEN = 2,
		TRANSITION_IN = 10,
		TRANSITION_OUT = 20
	}
	
	// Is set to true right before loading this screen in Unity.Update if
	// the previous screen was ScreenLoading. Should be used as a launch
	// parameter.
	public static bool FromLoadingScreen = false;
	
	public UIScrollView ScrollView;
	public UISprite     oMissionBox;
	public UILabel      oMissionText;
	public UILabel      oMissionTitle;
	public UISprite     oMissionButton;
	public UITexture    oMissionPortrait;
	public UISprite     oMissionPortraitBox;
	public UISprite     oMissionBack;
	public UITexture	oDLC;
	public UISprite		oBuyDLC;
	
	// May be null!
	private ButtonRegion _selection = null;
	
	/// <summary>
	/// Reset to WAIT_FOR_SCROLLVIEW in Start; LateUpdate waits for the map there, then the fade
	/// moves it through TRANSITION_IN, ANIMATION_DONE_NOT_MAP and INSCREEN.
	/// </summary>
	private Stage  _stage     = Stage.INVALID;
	private string _nextScene = string.Empty;
	
	// Mission container effects.
	private const float MinSize = 80.0f;
	private const float MaxSize = 568.0f;
	private const float SizeDuration  = 0.15f;
	private const float AlphaDuration = 0.05f;
	private float _targetSize  = MinSize;
	private float _targetAlpha = 0.0f;
	
	// Store preview effects.
	private string[] Previews = {"Khalida", "ArkhanTheBlack", "LordSkrolk"};
	private float _storePreview = 0.0f;
	private const float STORE_PREVIEW = 3.0f;
	private int _preview = 0;

	// Use this for initialization
	protected override void Start() {
		// Force these variables to have our initial values, because
		// unity might load this screen from the last state.
		HasSplatters = false;
		// Only this stage makes LateUpdate poll the map, so the centering and fade-in run once per
		// load.
		_stage = Stage.WAIT_FOR_SCROLLVIEW;
		
		// Attach the map prefab to the ScrollView and initialize
		// components we might need to access later.
		GameObject map = Resources.Load("UI/Prefabs/Map01") as GameObject;
		// The map prefab becomes a child of the scroll view, so every WorldMap and ButtonRegion
		// lookup below searches under the scroll view or this screen.
		NGUITools.AddChild(ScrollView.gameObject, map);
		
		oMissionBox.height = (int)MinSize;
		oMissionText.alpha = 0.0f;
		oMissionTitle.alpha = 0.0f;
		oMissionButton.alpha = 0.0f;
		oMissionPortraitBox.alpha = 0.0f;
		
		oMissionBox.gameObject.SetActive(false);
		// The collider sits behind the popup and turns taps outside it into OnPress; it is on only
		// while the popup is open.
		GetComponent<BoxCollider>().enabled = false;
		
		RefreshTutorial();

		FontStyle fontstyle = ScreenLanguage.LanguageFontStyle(Localization.language);
		oMissionTitle.fontStyle = fontstyle;
		oMissionText.fontStyle = fontstyle;
		
		base.Start();
	}
	
	private void Update() {
		UpdateStorePreview();

		// Center the map to the last region with a Mission on it.
		if (_stage == Stage.ANIMATION_DONE_NOT_MAP) {
			// Polled every frame until the map reports done; stepping to INSCREEN stops the
			// polling.
			if (ScrollView.GetComponentInChildren<WorldMap>().IsDone()) {
				CompletelyFinishAnimatingIn();
			}
		}
		
		// Mission container fade animation.
		if (oMissionTitle.alpha != _targetAlpha) {
			float alpha = oMissionTitle.alpha;
			// Fade speed is set by AlphaDuration over the 0..1 range, so a full fade takes about
			// 0.05 s if MoveTowardsTarget covers the range in that time.
			alpha = Utils.MoveTowardsTarget(alpha, _targetAlpha, 0.0f, 1.0f, AlphaDuration);
			oMissionText.alpha = alpha;
			oMissionTitle.alpha = alpha;
			oMissionButton.alpha = alpha;
			oMissionPortraitBox.alpha = alpha;
			
			// When the fade is done, shrink if this is a close action,
			// or stay.
			if (alpha == _targetAlpha) {
				// Only after the contents have faded out does the box start shrinking, so text
				// never shows in a shrinking box.
				if (_targetAlpha == 0.0f) {
                    _targetSize = MinSize;
				}
				else if (_targetAlpha == 1.0f) {
					// Stay
				}
			}
		}
		
		// Mission container size animation.
		if (oMissionBox.height != _targetSize) {
			float size = oMissionBox.height;
			size = Utils.MoveTowardsTarget(size, _targetSize, MinSize, MaxSize, SizeDuration);
			// Height is stored as an int while the target is a float; the end check below
			// truncates the target the same way so it still matches.
			oMissionBox.height = (int)size;
			
			// When size is done, hide if this is a close action, or
			// fade in if this is a new mission.
			if (oMissionBox.height == (int)_targetSize) {
				if (_targetSize == MinSize) {
					oMissionBox.gameObject.SetActive(false);
					GetComponent<BoxCollider>().enabled = false;
				}
				else if (_targetSize == MaxSize) {
					// The box opens first and its contents fade in only at full height.
					_targetAlpha = 1.0f;
				}
			}
		}
	}
	
	// When the regions are created, they will addChild in either
	// WorldMap.Awake or Regioning.OnEnable somehow getting an order
	// of Awake-Awake-OnEnable-OnEnable. Thus there is no good way to
	// synchronize and ensure good behaviour, so let's synchronize with
	// a LateUpdate...
	private void LateUpdate() {	
		switch (_stage) {
		case Stage.WAIT_FOR_SCROLLVIEW:
			DebugLog("Uninitialized stage");
			WorldMap map = ScrollView.GetComponentInChildren<WorldMap>();
			// Reads map.lastPlayed.marker even after logging that lastPlayed is null, so this path
			// expects the map to always set it.
			if (map.isStarted) {
				if (map.lastPlayed == null) {
					Debug.LogError("LastPlayed is null");
				}
				
				UICamera.hoveredObject = map.lastPlayed.marker.gameObject;
				map.Center(map.lastPlayed.marker.gameObject);
				
				DelayedStartAnimatingIn();
			}
			break;
		}
	}
	
	private void OnPress() {
		DebugLog("OnPress");
		
		// Contents already hidden means the box is still growing, so it shrinks at once; otherwise
		// it fades first and the fade end starts the shrink.
		if (oMissionTitle.alpha == 0.0f) {
			_targetSize = MinSize;
		}
		else {
			_targetAlpha = 0.0f;
		}
		
		_selection = null;
		SoundManager.PlaySfxById(SoundEffects.Sfx.POPUP_CLOSE);
		RefreshTutorial();
	}
	
	public override void ActionBack() {
		if (_selection != null) {
			OnPress();
		}
		else {
			base.ActionBack();
		}
	}
	
	private void ActionSelect(GameObject source) {
		// A region marker with no ButtonRegion leaves _selection null, which makes later Back
		// presses go to the base screen.
		_selection = source.GetComponent<ButtonRegion>();
		DebugLog("ActionSelect");
		if (_selection != null) {
			Regions.Id region = _selection.GetId();
			DebugLog("Region is " + region.ToString());
			
			WorldMap map = ScrollView.GetComponentInChildren<WorldMap>();
			map.Center(source);

			string warlordName = GameState.GetInstance().GetRegionWarlord(region);
			// An unowned region, or one held by the player, has no enemy warlord, so the region's
			// starter warlord supplies the portrait and colour.
			if (warlordName == null || warlordName == "PLAYER") {
				DebugLog("Get starter warlord");
				warlordName = MapManager.GetInstance().GetStarterWarlord(region);
			}
			
			Warlords.WarlordInfo info = MapManager.GetInstance().GetWarlordInfo(warlordName);
			DebugLog("Warlord portrait " + info.Portrait);
			oMissionPortrait.mainTexture = Resources.Load(
				"UI/Textures/" + Device.Resolution + "/" + info.Portrait, typeof(Texture2D)
			) as Texture2D;
			
			oMissionBox.gameObject.SetActive(true);
			oMissionTitle.text = Localization.Get("STR_REGION_" + region.ToString().ToUpper(), true).ToUpper();
			oMissionBack.color = Utils.DecodeColor(info.Color);

			int missionId = GameState.GetInstance().GetMissionForRegion(region);
			oMissionText.text = MissionManager.GetInstance().FormatMissionText(missionId, region, true);
			
			GetComponent<BoxCollider>().enabled = true;
			_targetSize = MaxSize;
			
			SoundManager.PlaySfxById(SoundEffects.Sfx.POPUP_OPEN);
			UICamera.hoveredObject = oMissionButton.gameObject;
			RefreshTutorial();
		}
		else {
			Debug.LogError("Receiving 'ActionSelect' from an object without the 'ButtonMission' script!");
		}
	}
	
	private void ActionPlay(GameObject source) {
		if (_selection != null) {
			SelectRegion(_selection.GetScene(), _selection.GetId());
		}
		else {
			Debug.LogError("Calling 'ActionPlay' without calling 'ActionSelect'!");
		}
	}
	
	private void ActionUnlock(GameObject source) {
		WorldMap map = ScrollView.GetComponentInChildren<WorldMap>();
		map.Center(source);
		// The unlock button is a child of the region, so the ButtonRegion is read from the parent.
		_selection     = source.transform.parent.GetComponent<ButtonRegion>();
		if (_selection != null) {
			int purchaseCost = GameState.GetInstance().GetRegionUnlockCost(_selection.GetId());
			
			// A cost of zero opens the confirm popup even with negative currency.
			if (GameState.GetInstance().Currency >= purchaseCost || purchaseCost == 0) {
				string confirmFormat = Localization.Get("STR_ARE_YOU_SURE_UNLOCK_REGION", true);
				string regionName = Localization.Get("STR_REGION_" + _selection.GetId().ToString().ToUpper(), true);
				string areYouSureBuyRegion = string.Format(confirmFormat, regionName, Utils.FormatLargeInteger(purchaseCost));

				UIController.GetInstance().LoadPopup(
					"STR_ARE_YOU_SURE", areYouSureBuyRegion, "STR_YES", "STR_NO",
					GenPop.Type.GREEN, this.BuyRegionCallback,false	// everyone loves the color green
				);
			}
			else {
				// Positive here because this branch runs only when Currency is below a nonzero
				// cost, for example cost 500 and currency 320 gives 180.
				int missingCurrency = purchaseCost - GameState.GetInstance().Currency;
				string notEnoughCurrencyMessage = Localization.Get("STR_NOT_ENOUGH_CURRENCY", true);
				string formattedNotEnoughCurrency = string.Format(notEnoughCurrencyMessage, Utils.FormatLargeInteger(missingCurrency));
				
				UIController.GetInstance().LoadPopup(
					"STR_NOT_ENOUGH_CURRENCY_TITLE", formattedNotEnoughCurrency, "STR_OK", null,
					GenPop.Type.GREEN, this.NotEnoughCurrencyCallback,false		// everyone loves the color green
				);
			}
		}
		else {
            Debug.LogError("Receiving 'ActionUnlock' from an object without the 'ButtonMission' script on its parent!");
		}
	}
	
	private void ActionStore(GameObject source) {
		TransitionForward("store");
	}
	
	private void SelectRegion(string scene, Regions.Id regionId) {
		DebugLog("SelectRegion");
		InputManager.DisableInputs();
		_nextScene = scene;
		GameState.GetInstance().LastRegionPlayed = regionId;
		TransitionForward(_nextScene);
	}
	
	// For when the player wants to buy a region but doesn't have enough currency
	private void NotEnoughCurrencyCallback(bool value)
	{
		if (value)
		{
		}
	}
	
	// Asks to buy the region
	private void BuyRegionCallback(bool value)
	{
		if (value) {

			Regions.Id regionId = _selection.GetId();
			// Cost is read again, not carried over from ActionUnlock, and currency is not checked
			// again before it is taken.
			int purchaseCost = GameState.GetInstance().GetRegionUnlockCost(regionId);

			GameState.GetInstance().AddCurrency(-purchaseCost);

			GameState.GetInstance().UnlockRegion(regionId);

			string warlordName = GameState.GetInstance().GetRegionWarlord(regionId);

			// The region is bought, so assign the first mission to the region.
			int missionId = MissionManager.GetInstance().ChooseNewMission(regionId);

			GameState.GetInstance().SetMissionForRegion(regionId, missionId, 3);
			// Saved before the neighbour and price refresh below, so the unlock and its mission
			// persist even if those steps fail.
			GameState.GetInstance().SaveLocally();

			_selection.UnlockRegionNow(warlordName);
			
			// Lock neighbors
			
			RegionMarker region = _selection.transform.GetComponentInParent<RegionMarker>();
			region.UpdateNeighborLocks();
			
			// Tell other regions the price might have changed
			ButtonRegion[] regions = GetComponentsInChildren<ButtonRegion>();
			// Unlocking one region can change the other regions' prices, so every button
			// recomputes its cost.
			foreach (ButtonRegion region_i in regions) {
				region_i.UpdatePurchaseCost();
			}
			Analytics.CustomEvent(
				"RegionUnlock",
				new Dictionary< string, object> () { {"region", regionId.ToString()} }
			);

			// Tell the TutorialManager that the region is bought.
			// This does nothing if the tutorial is done or if we aren't
			// in the tutorial mission in the first two regions.
			TutorialManager.GetInstance().BuyRegion();

			int numRegionsUnlocked = GameState.GetInstance().GetNumRegionsUnlocked();
			AchievementsAndLeaderboards.ClearRegions(numRegionsUnlocked);
		}
	}
	
	protected override void StartAnimatingIn() {
		DebugLog("StartAnimatingIn");
	}
	
	public void DelayedStartAnimatingIn() {
		DebugLog("DelayedStartAnimatingIn");
		
		if (FromLoadingScreen) {
			// Coming from the loading screen fades from black; otherwise from parchment, to match
			// the screen we came from.
			UIController.GetInstance().FadeFromBlack(this.FinishAnimatingIn);
		}
		else {
			UIController.GetInstance().FadeFromParchment(this.FinishAnimatingIn);
		}
		
		// Ensure this condition is set so that we don't execute code intended for
		// when the user interacts with the map
		_stage = Stage.TRANSITION_IN;
		RefreshTutorial();
	}
	
	protected override void FinishAnimatingIn() {
		DebugLog("FinishAnimatingIn");
		
		// Called from the fade callback; the stage check keeps a late callback after leaving the
		// screen from restarting the map.
		if (_stage == Stage.TRANSITION_IN) {
			DebugLog("ANIMATION_DONE_NOT_MAP");
			_stage = Stage.ANIMATION_DONE_NOT_MAP;
			
			// let the regions shine!
			ButtonRegion[] regions = GetComponentsInChildren<ButtonRegion>();
			foreach (ButtonRegion region in regions)
				region.NotifyScreenReady();
		}
	}
	
	private void CompletelyFinishAnimatingIn() {
		_stage = Stage.INSCREEN;

		// Runs only once the map animation is done.
		GameState.GetInstance().SetAllDLCProcessed();
		
		// Play an intro dialogue if necessary
		string dialogue = TutorialManager.GetInstance().GetDialogue("map");
		if (dialogue != null) {
			UIController.GetInstance().LoadDialogue(dialogue, this.DialogueCallback);
		} else if (RateThisAppManager.ShouldShowPrompt()) {
			DebugLog("ShouldShowPrompt");
			RateThisAppManager.ShowPrompt();
        } else if (TutorialManager.GetInstance().IsTutorialDone() && Utils.IsSonyDevice() && !GameState.GetInstance().SonyBonus) {
            UIController.GetInstance().LoadSonyBonus();
		}
		
		// Only now does the base class see the screen as fully in.
		base.FinishAnimatingIn();
		RefreshTutorial();
	}
	
	private void DialogueCallback() {
		// If the tutorial ended after the previous dialogue, RefreshTutorial
		// will destroy the pointer.
		RefreshTutorial();
	}
	
	private void RefreshTutorial() {
		oBuyDLC.gameObject.SetActive(!TutorialManager.GetInstance().IsStoreLocked());
		
		// A pointer must not show during a transition, so it is cleared outside INSCREEN.
		if (_stage != Stage.INSCREEN) {
			UIController.GetInstance().ClearTutorialPointer();
		}
		else if (TutorialManager.GetInstance().ShouldPlayFirstRegion()
		||  TutorialManager.GetInstance().ShouldPlaySecondRegion()) {
			// While the tutorial is guiding, scrolling is frozen so the pointer stays over its
			// target.
			ScrollView.movement = UIScrollView.Movement.Custom;
			ScrollView.customMovement = Vector2.zero;
			if (_selection != null) {
				Vector2 point = new Vector2(150.0f, 0.0f);
				UIController.GetInstance().SetTutorialPointer(oMissionButton.transform.position, point, 1.0f, -150.0f);
			}
			else {
				WorldMap map = ScrollView.GetComponentInChildren<WorldMap>();
				RegionMarker tutorialRegion = map.GetTutorial();
				
				if (TutorialManager.GetInstance().ShouldPlaySecondRegion()) {
					// The second step locks the first tutorial region so only its extension can be
					// chosen.
					tutorialRegion.marker.SetLocked(true);
					tutorialRegion = map.GetExtension();
				}
				
				Vector2 point = new Vector2(62.0f, 20.0f);
				UIController.GetInstance().SetTutorialPointer(tutorialRegion.transform.position, point, 1.0f, -60.0f);
			}
		}
		else if (TutorialManager.GetInstance().ShouldBuyRegion()) {
			ScrollView.movement = UIScrollView.Movement.Custom;
			ScrollView.customMovement = Vector2.zero;
			
			// Ensure the player has enough currency to buy this region, because if the player
			// loses all the matches against the Pawns, he will be unable to buy it.
			int purchaseCost = GameState.GetInstance().GetRegionUnlockCost(Regions.Id.VAMPIRE_COUNTS);
			int currency = GameState.GetInstance().Currency;
			// Tops currency up to the exact cost, for example 200 short of 500 adds 300, so the
			// tutorial purchase can always go ahead.
			if (currency < purchaseCost)
				GameState.GetInstance().AddCurrency(purchaseCost - currency);
			
			if (_selection != null) {
				UIController.GetInstance().ClearTutorialPointer();
			}
			else {
				WorldMap map = ScrollView.GetComponentInChildren<WorldMap>();
				RegionMarker tutorialRegion = map.GetTutorial();
				Vector2 point = new Vector2(50.0f, 0.0f);

				tutorialRegion.marker.SetLocked(true);
				tutorialRegion = map.GetExtension();
				
				UIController.GetInstance().SetTutorialPointer(tutorialRegion.transform.position, point, 1.0f, -50.0f);
			}
		}
		else if (TutorialManager.GetInstance().PointToExitMap()) {
			UIController.GetInstance().SetTutorialToBack();
			ScrollView.movement = UIScrollView.Movement.Custom;
			ScrollView.customMovement = Vector2.zero;
			
			WorldMap map = ScrollView.GetComponentInChildren<WorldMap>();
			RegionMarker region = map.GetTutorial();
			region.marker.SetLocked(true);
			region = map.GetExtension();
			region.marker.SetLocked(true);
		}
		else {
			// Scrolling is restored only when no tutorial step applies.
			ScrollView.movement = UIScrollView.Movement.Unrestricted;
		}
	}
	
	protected override void StartAnimatingOut() {
		// Leaving for the store keeps the music and uses the parchment fade; any other forward
		// move stops music and fades to black.
		if(_forward && _whereTo != "store") {
			SoundManager.StopMusic();
			UIController.GetInstance().FadeToBlack(this.FinishAnimatingOut, true);
		} else {
			UIController.GetInstance().FadeToParchment(this.FinishAnimatingOut, true);
		}
		
		_stage = Stage.TRANSITION_OUT;
	}
	
	protected override void FinishAnimatingOut() {
		UIController.GetInstance().ClearTutorialPointer();
		base.FinishAnimatingOut();
	}
	
	private void UpdateStorePreview() {
		if(!TutorialManager.GetInstance().IsStoreLocked() && _storePreview < Time.time) {
			// Resolution is upper-cased here but not for the portrait path in ActionSelect.
			string resourcePath = "UI/Textures/"+ Device.Resolution.ToUpper() +"/"+ Previews[_preview];
			oDLC.mainTexture = Resources.Load<Texture>(resourcePath);
			
			// A new preview is loaded every 3 seconds, cycling through Previews and wrapping to 0.
			_storePreview = Time.time + STORE_PREVIEW;
			_preview++;
			if(_preview >= Previews.Length)
				_preview = 0;
		}
	}
	
	private void DebugLog(string message) {
	}

}
