/*
 * Runs the options screen. Start subscribes to the UICamera select and hover events and to
 * InputManager control changes, and OnDestroy unsubscribes them. Those handlers keep _lastSelected
 * pointing at the last navigable button, so a controller user lands back on it. The sound and
 * music buttons flip a volume between off and on and redraw their checkmarks. Reset, rate and
 * restore ask through a confirmation popup whose bool answer goes to the matching Do* method.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;

public class ScreenOptions : ScreenBase {
	public ButtonPopup oMusic;			// Current Music On/Off
	public ButtonPopup oAudio;			// Current Audio On/Off
	public ButtonPopup oLanguage;		// Current Language
	public ButtonPopup oPlayerName;		// Current Player's name
	
	public ButtonPopup oReset;
	public ButtonPopup oCredits;
	public ButtonPopup oGameServices;	// Login to game services
	public ButtonPopup oRateGame;
	public ButtonPopup oRestoreIAP;
	
	public UILabel 	 oServicesLabel;
	public UISprite  oServicesIcon;
	
	public Checkmark oAudioCheckmark;
	public Checkmark oMusicCheckmark;
	
	private GameObject _lastSelected;

	// Use this for initialization
	protected override void Start () {
		// These handlers are static events, so they must be removed in OnDestroy or they would
		// keep calling into a destroyed screen.
		UICamera.onSelect += this.OnSelectionChanged;
		UICamera.onHover += this.OnHover;
		InputManager.controlChangedEvent += this.OnControlChanged;
		
		// Google Play doesn't need this button, this is only on iOS and Amazon
		oRateGame.gameObject.SetActive(false);

		SetGameServices();
		RefreshAudioLabel();
		RefreshMusicLabel();

		// Picks which button gets focus, based on the screen we came back from: the language
		// button after the language screen, the credits button after credits, and the music button
		// otherwise.
		switch(UIController.GetInstance().lastState) {
		case UIController.State.InLanguage:
			_lastSelected = oLanguage.gameObject;
			break;
			
		case UIController.State.InCredits:
			_lastSelected = oCredits.gameObject;
			break;
			
		default:
			_lastSelected = oMusic.gameObject;
			break;
		}
		
		// Focus is only set up front under the controller scheme.
		if(UICamera.currentScheme == UICamera.ControlScheme.Controller) {
			UICamera.hoveredObject = _lastSelected;
		}

		RefreshTutorial();
		base.Start();
	}
	
	private void Update() {
		// Polls the on-screen keyboard each frame with the name length limit; a finished entry
		// becomes the player name.
		if(Keyboard.ProcessKeyboard(GameState.PLAYER_NAME_LENGTH)) {
			GameState.GetInstance().PlayerName = Keyboard.GetText();
			
			Keyboard.CloseKeyboard();
		}
	}
	
	#region ButtonBack actions
	public override void ActionBack() {
		base.ActionBack();
	}
	#endregion
	
	#region ButtonActions actions
	private void ActionRateGame() {
		UIController.GetInstance().LoadPopup(
			"STR_RATE_GAME",
			"STR_ARE_YOU_SURE_RATE_GAME",
			"STR_YES",
			"STR_NO",
			GenPop.Type.RED,
			this.DoRateGame
		);
	}
	private void ActionCredits() {
		TransitionForward("credits");
	}
	private void ActionResetGame() {
		UIController.GetInstance().LoadPopup(
			"STR_RESET_GAME",
			"STR_ARE_YOU_SURE_RESET_GAME",
			"STR_YES",
			"STR_NO",
			GenPop.Type.RED,
			this.DoResetGame
		);
	}
	private void ActionRestorePurchases() {
		UIController.GetInstance().LoadPopup(
			"STR_RESTORE_PURCHASES",
			"STR_ARE_YOU_SURE_RESTORE_PURCHASES",
			"STR_YES",
			"STR_NO",
			GenPop.Type.RED,
			this.DoRestorePurchases
		);
	}

	private void ActionSound() {
		// Toggles by taking 1 - volume: 1 becomes 0 and 0 becomes 1. A partial value such as 0.3
		// becomes 0.7, which is still above zero, so the checkmark stays checked.
		float volume = SoundManager.GetSfxVolume();
		volume = 1.0f - volume;
		SoundManager.SetSfxVolume(volume);		
		RefreshAudioLabel();
	}
	private void ActionMusic() {
		float volume = SoundManager.GetMusicVolume();
		volume = 1.0f - volume;
		SoundManager.SetMusicVolume(volume);
		RefreshMusicLabel();
	}
	private void ActionLanguage() {
		TransitionForward("language");
	}
	private void ActionPlayerName() {
		Debug.Log("ActionPlayerName");
		string playerName = GameState.GetInstance().PlayerName;
		string defaultPlayerName = GameState.GetInstance().DefaultPlayerName;
		Keyboard.OpenKeyboard(playerName, defaultPlayerName);
	}
	private void ActionAchievements() {
		Debug.Log("ActionAchievements");
		// Shows the achievements UI when signed in; otherwise it only starts a sign-in, so the
		// player has to press again to see achievements.
		if (AchievementsAndLeaderboards.SignedInToGameServices()) {
			Debug.Log("ShowAchievementsUI");
			AchievementsAndLeaderboards.ShowAchievementsUI();
		} else {
			Debug.Log("SignIn");
			AchievementsAndLeaderboards.SignIn();
		}
	}
	#endregion

	#region Generic popup actions
	private void DoRateGame(bool value) {
		if(value) {
				Application.OpenURL("market://details?id=com.example.game");
		}
	}
	private void DoResetGame(bool value) {
		if(value) {
			// PlayerPrefs.DeleteAll wipes every stored preference, so the two volumes and the
			// language are read first and written back after the game state and tutorial are
			// reset.
			float musicVol = SoundManager.GetMusicVolume();
			float sfxVol   = SoundManager.GetSfxVolume();
			string lang    = Localization.language;
			
			PlayerPrefs.DeleteAll();
			GameState.GetInstance().ResetState();
			TutorialManager.GetInstance().ResetTutorial();

			SoundManager.SetMusicVolume(musicVol);
			SoundManager.SetSfxVolume(sfxVol);
			// The language survives only by being rewritten under the "Language" key after the
			// wipe.
			PlayerPrefs.SetString("Language", lang);
			
			Analytics.CustomEvent("ResetGame");

		UIController.GetInstance().LoadPopup(
			"STR_RESET_GAME",
			"STR_RESET_SUCCESSFUL",
			"STR_OK",
			null,
			GenPop.Type.RED
		);
		}
		// Runs whether the player confirmed or cancelled, so focus goes back to the reset button
		// after the popup either way.
		UICamera.hoveredObject = oReset.gameObject;
	}
	private void DoRestorePurchases(bool value) {
		if(value) {
			UIController.GetInstance().LoadMTX();
			PurchaseManager.GetInstance().RestorePurchases();
		}
	}
	#endregion
		
	protected override void OnDestroy() {
		base.OnDestroy();
		UICamera.onSelect -= this.OnSelectionChanged;
		UICamera.onHover -= this.OnHover;
		InputManager.controlChangedEvent -= this.OnControlChanged;
	}
	
	private void SetGameServices() {
	
		// Always shows the game-services button with a fixed icon and label.
		oServicesIcon.spriteName = "games_controller_white";
		oServicesLabel.text = Localization.Get("STR_GOOGLEPLAY",true);
		oGameServices.gameObject.SetActive( true );
	}
	private void RefreshAudioLabel() {
		// Any volume above zero counts as on; only exactly zero shows a cross.
		if (SoundManager.GetSfxVolume() > 0.0f) {
			oAudioCheckmark.Check();
		} else {
			oAudioCheckmark.Cross();
		}
	}
	
	private void RefreshMusicLabel() {
		if (SoundManager.GetMusicVolume() > 0.0f) {
			oMusicCheckmark.Check();
		} else {
			oMusicCheckmark.Cross();
		}
	}
	
	private void OnControlChanged(UICamera.ControlScheme newScheme) {
		// Only change scheme in the OptionsScreen when using joystick
		if(UICamera.currentScheme == UICamera.ControlScheme.Controller) {
			// Ignores newScheme and checks the current scheme instead. Under a controller it
			// restores selection to the last remembered button.
			UICamera.selectedObject = _lastSelected;
		}
	}
	
	private void OnSelectionChanged(GameObject go, bool state) {
		// Only objects with a UIKeyNavigation component are remembered, so a null object or one
		// that can't be navigated leaves the focus target unchanged.
		if(go != null && go.GetComponent<UIKeyNavigation>() != null) {
			_lastSelected = go;
		}
	}
	
	private void OnHover(GameObject go, bool state) {
		// Because there is no state (true if enabled, false if not) for the onHover event, every event has a state of true
		if(state) {
			OnSelectionChanged(go, state);
		}
	}
	
	private void RefreshTutorial() {
		if (TutorialManager.GetInstance().PointToExitOptions()) {
			UIController.GetInstance().SetTutorialToBack();
		}
	}
	
	private void RegisterCallbacks() {
	}
	
	private void UnregisterCallbacks() {
	}

	private void loginFailed(string error) {
		Debug.Log("Login failed: "+error);
		string title = "STR_GOOGLEPLAY";
		string message = "STR_FAILED_TO_LOGIN_GOOGLEPLAY";
		
		UIController.GetInstance().LoadPopup(title, message, null, "STR_OK", GenPop.Type.RED);
	}
	
	private void LoginSucceeded() {
		Debug.Log("Login succeeded");
	}
	
	private void LoginSucceededWithId(string id) {
		LoginSucceeded();
	}
}
