/*
 * Runs the in-game pause overlay. Start records and pauses every AudioSource that is playing, and
 * resume unpauses exactly those. Going forward (restart or quit) stops music, sets time scale back
 * to 1, stops GameLogic and fades to black before MoveForward. Going backward sets a flag, so
 * Update calls FinishAnimatingOut and then MoveBackward on a later frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenPause : ScreenBase {
	
	public ButtonPopup oMusic;
	public ButtonPopup oSound;
	public Checkmark   oSoundCheckmark;
	public Checkmark   oMusicCheckmark;
	public ButtonPopup oDefaultButton;
	
	List<AudioSource>  _activeSounds;
	/// <summary>
	/// Set by a backward StartAnimatingOut and read by Update, which finishes the transition one
	/// frame later instead of inside the call itself.
	/// </summary>
	private bool _backward = false;

	// Use this for initialization
	protected override void Start() {
		_backward = false;
		
		RefreshSoundLabel();
		RefreshMusicLabel();
		
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller) {
			UICamera.selectedObject = oDefaultButton.gameObject;
		}
		
		PauseSounds();
		base.Start();
	}
	
	private void Update() {
		if(_backward) {
			FinishAnimatingOut();
			_backward = false;
		}
	}
	
	#region ButtonBack action
	public override void ActionBack() {
		ActionResume();
	}
	#endregion
	
	#region ButtonActions actions
	private void ActionResume(){
		DebugLog("ActionResume");

		UnPauseSounds();
		UIController.GetInstance().HUD.OnResume();

		TransitionBackward();
		DebugLog("Starting transition backward");
	}
	
	private void ActionRestart(){
		DebugLog("ActionRestart");
		// Input stays off from here until another screen enables it; this one only enables input
		// in FinishAnimatingIn.
		InputManager.DisableInputs();
		TransitionForward("restart");
	}
	
	private void ActionQuit() {
		DebugLog("ActionQuit");
		InputManager.DisableInputs();
		TransitionForward("level");
	}
	
	private void ActionSound(){
		DebugLog("ActionSound");
		float volume = SoundManager.GetSfxVolume();
		volume = 1.0f - volume;
		SoundManager.SetSfxVolume(volume);
		RefreshSoundLabel();
	}

	private void ActionMusic()	{
		DebugLog("ActionMusic");
		float volume = SoundManager.GetMusicVolume();
		volume = 1.0f - volume;
		SoundManager.SetMusicVolume(volume);
		RefreshMusicLabel();
	}
	#endregion
	
	private void RefreshSoundLabel() {
		if(SoundManager.GetSfxVolume() > 0.0f) {
			oSoundCheckmark.Check();
		} else {
			oSoundCheckmark.Cross();
		}
	}
	
	private void RefreshMusicLabel() {
		if(SoundManager.GetMusicVolume() > 0.0f) {
			oMusicCheckmark.Check();
		} else {
			oMusicCheckmark.Cross();
		}
	}
	
	protected override void StartAnimatingIn() {
		FinishAnimatingIn();
	}
	
	protected override void FinishAnimatingIn() {
		InputManager.EnableInputs();
	}
	protected override void StartAnimatingOut() {
		DebugLog("StartAnimatingOut");
		if(_forward) {
			DebugLog("StartAnimatingOut true");
			SoundManager.StopMusic();
			// Sets time scale back to normal before GameLogic is stopped and the fade starts.
			Time.timeScale = 1.0f;
			GameLogic.GetInstance().Stop();
			UIController.GetInstance().FadeToBlack(this.FinishAnimatingOut, true);
		} else {
			DebugLog("StartAnimatingOut false");
			_backward = true;
		}
	}
	
	protected override void FinishAnimatingOut() {
		DebugLog("FinishAnimatingOut");
		if(_forward) {
			UIController.GetInstance().MoveForward(_whereTo);
		} else {
			UIController.GetInstance().MoveBackward();
		}
	}
	
	private void PauseSounds()
	{
		// A new list each time, holding only the sources playing right now, so sounds that were
		// already stopped are not started again on resume.
		_activeSounds = new List<AudioSource>();
		
		AudioSource[] sources = FindObjectsOfType<AudioSource>();
		
		for (int i = 0; i < sources.Length; i++)
		{
			if (sources[i].isPlaying)
			{
				_activeSounds.Add(sources[i]);
				sources[i].Pause();
			}
		}
	}
	
	private void UnPauseSounds()
	{
		for (int i = 0; i < _activeSounds.Count; ++i)
			if (_activeSounds[i] != null)
				_activeSounds[i].UnPause();
	}
	
	private void DebugLog(string message) {
	}
}
