/*
 * Runs the end-of-run results screen. It takes this run's distance, kills and currency, records
 * them on the local leaderboards and submits them online, then reveals them in a timed order.
 * Start gathers the values and starts the score submissions, and FinishAnimatingIn sets _step to
 * FIRST. From then on each Update advances the Step state machine through a delay and a count-up
 * per stat, then a row-by-row leaderboard reveal. Online results arrive through chained callbacks
 * (RefreshScore, LoadScores, user lookup) that fill the shared Leaderboard objects and set their
 * isDone/isValid flags, which Update and FormatLeaderboards poll. Tab buttons change the stat or
 * the source and rewind the reveal.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

using UnityEngine.Analytics;

public class ScreenResults : ScreenBase
{
	// ********************************************************************************

	public UILabel oWarpstoneLabel = null;
	public UILabel oDistanceLabel = null;
	public UILabel oKillLabel = null;
	
	public UILabel oWarpstoneHigh = null;
	public UILabel oDistanceHigh = null;
	public UILabel oKillHigh = null;
	
	public UILabel oWarpstoneTotal = null;
	public UILabel oDistanceCount = null;
	public UILabel oWarpstoneCount = null;
	public UILabel oKillCount = null;
	
	public UISprite oCurrency = null;
	
	/// <summary>
	/// Parallel arrays indexed by leaderboard row. FormatLeaderboards and StartStep address rows 0
	/// to 5, matching the six entries each Leaderboard gets in AllocateLeaderboards.
	/// </summary>
	public UILabel[] oRanks = null;
	public UILabel[] oNames = null;
	public UILabel[] oScores = null;
	public UISprite[] oIcons = null;
	
	/// <summary>
	/// Enabled only at LEADERBOARD_LINE6, and only when FormatLeaderboards replaced the last row
	/// with the player's own entry.
	/// </summary>
	public UISprite oSeparator = null;
	
	public GameObject oLeaderboard = null;
	
	public UILabel oLeaderboardTitle = null;
	public UILabel oNoLeaderboard = null;
	
	public ButtonTab oDistanceCheck = null;
	public ButtonTab oKillCheck = null;
	public ButtonTab oWarpstoneCheck = null;
	
	public ButtonTab oLocal = null;
	public ButtonTab oSocial = null;
	
	public ButtonPopup oRestart = null;
	public ButtonPopup oQuit = null;
	
	/// <summary>
	/// Seconds, compared against RealTime.time rather than Time.time, because StartAnimatingIn
	/// holds Time.timeScale at 0 and the scaled clock would not advance.
	/// </summary>
	private const float DistanceDelay = 0.25f;
	private const float DistanceDuration = 0.5f;
	
	private const float WarpstoneDelay = 0.25f;
	private const float WarpstoneDuration = 0.25f;
	
	private const float KillsDelay = 0.25f;
	private const float KillsDuration = 0.25f;
	
	private const float LeaderboardDelay = 0.25f;
	
	private const float LineDelay = 0.25f;

	// ********************************************************************************
	
	private int _currencyBefore = 0;
	
	private Leaderboards _leaderboardType = Leaderboards.DISTANCE;
	/// <summary>
	/// Set by FormatLeaderboards and applied to oSeparator only when LEADERBOARD_LINE6 starts, so
	/// the separator appears together with the last row.
	/// </summary>
	private bool _leaderboardSeparator = false;

	// ********************************************************************************

	private enum Leaderboards
	{
		DISTANCE,
		KILLS,
		WARPSTONE
	}
	
	/// <summary>
	/// IncreaseStep adds 1 to the numeric value, so the member order is the order of the reveal.
	/// DISTANCE_DELAY shares FIRST's value, and NONE keeps Update idle until FinishAnimatingIn.
	/// </summary>
	private enum Step
	{
		NONE = -1,
		
		FIRST = 0,
		
		DISTANCE_DELAY = FIRST,
		DISTANCE_COUNT,
		
		WARPSTONE_DELAY,
		WARPSTONE_COUNT,
		
		KILLS_DELAY,
		KILLS_COUNT,
		
		LEADERBOARD_DELAY,
		/// <summary>
		/// LINE1 reveals oRanks[0] and LINE6 reveals oRanks[5]. FormatLeaderboards also uses LINE6
		/// - LINE1 = 5 as the index of the last row.
		/// </summary>
		LEADERBOARD_LINE1,
		LEADERBOARD_LINE2,
		LEADERBOARD_LINE3,
		LEADERBOARD_LINE4,
		LEADERBOARD_LINE5,
		LEADERBOARD_LINE6,
		
		DONE
	}
	
	private Step _step = Step.NONE;
	
	/// <summary>
	/// Real time at which the current delay step began; StartStep stamps it on entering each delay
	/// step.
	/// </summary>
	private float _lastTime = 0f;
	
	// ********************************************************************************

	private bool _localLeaderboards = true;
	
	/// <summary>
	/// Values the counters animate to. Start overwrites them when a Player or GameLogic instance
	/// exists; otherwise these defaults are shown.
	/// </summary>
	private int _targetDistance = 1500;
	private int _targetWarpstone = 200;
	private int _targetKills = 130;
	
	/// <summary>
	/// One per stat. Each holds six cached online rows, the player's score, unit strings, and the
	/// isDone/isValid flags that the online callbacks set.
	/// </summary>
	private AchievementsAndLeaderboards.Leaderboard _distance = null;
	private AchievementsAndLeaderboards.Leaderboard _kills = null;
	private AchievementsAndLeaderboards.Leaderboard _warpstone = null;

	/// <summary>
	/// Six rows reloaded from local storage by RetrieveLocalLeaderboards each time a stat tab is
	/// chosen.
	/// </summary>
	private AchievementsAndLeaderboards.Score[] _localScores = null;

	// ********************************************************************************
	
	private bool _switchType = false;
	
	private const string CountFormat = "x{0}";
	
	/// <summary>
	/// Running values shown by the counters; each Update passes the previous frame's value back
	/// into GenericCount.
	/// </summary>
	private int _currentDistance = 0;
	
	private int _currentWarpstone = 0;
	private int _originWarpstone = 0;
	
	private int _currentKills = 0;
	
	// ********************************************************************************

	protected override void Start()
	{
		base.Start();

		TutorialManager.GetInstance().EnterResults();
		
		// *****
		
		oRestart.SetLocked(!(TutorialManager.GetInstance().IsTutorialDone()));
		
		// *****
		
		oCurrency.spriteName = UIController.GetInstance().HUD.GetCurrencyIcon();
		
		for(int i=0; i<oIcons.Length; i++)
		{
			oIcons[i].spriteName = oCurrency.spriteName;
		}
		
		// *****
		
		FontStyle style = ScreenLanguage.LanguageFontStyle(Localization.language);
		
		oWarpstoneLabel.fontStyle = style;
		oDistanceLabel.fontStyle = style;
		oKillLabel.fontStyle = style;

		oLeaderboardTitle.fontStyle = style;
		oNoLeaderboard.fontStyle = style;
		
		oWarpstoneHigh.fontStyle = style;
		oDistanceHigh.fontStyle = style;
		oKillHigh.fontStyle = style;
		
		// *****

		oWarpstoneCount.text = "";
		oDistanceCount.text = "";
		oKillCount.text = "";
		
		ClearLeaderboard();
		
		// *****
		
		oCurrency.gameObject.SetActive(false);
		
		oWarpstoneHigh.gameObject.SetActive(false);
		oDistanceHigh.gameObject.SetActive(false);
		oKillHigh.gameObject.SetActive(false);
		
		// *****

		_currencyBefore = (GameState.GetInstance().Currency - (GameLogic.GetInstance() != null ? GameLogic.GetInstance().GetCurrency() : 0));
		// _currencyBefore is the balance before this run's pickups. With Currency 1000 and 150
		// collected this run it is 850, and WARPSTONE_COUNT then shows 850 plus the running count
		// until the total reads 1000.
		oWarpstoneTotal.text = Utils.FormatLargeInteger(_currencyBefore);

		// *****
		
		AllocateLeaderboards();

		// *****

		_localLeaderboards = !AchievementsAndLeaderboards.SignedInToGameServices();

		// The online tab starts checked only when signed in to game services; otherwise the local
		// tab does.
		if(_localLeaderboards)
		{
			oLocal.Check();
			oSocial.Uncheck();
		}else{
			oLocal.Uncheck();
			oSocial.Check();
		}

		// *****

		if(Player.GetInstance() != null)
		{
			// Distance is the player's x position truncated to a whole number.
			_targetDistance = (int)(Player.GetInstance().transform.position.x);

			// A true result from RecordLocalLeaderboard reveals the matching high-score label.
			// RefreshScore submits the score, and its callback queries the online board or marks
			// it failed.
			if(AchievementsAndLeaderboards.RecordLocalLeaderboard("distance", _targetDistance))
			{
				oDistanceHigh.gameObject.SetActive(true);
			}

			AchievementsAndLeaderboards.RefreshScore("distance", _targetDistance, RefreshDistanceCallback);
			AchievementsAndLeaderboards.ClearDistance(_targetDistance);
		}
		
		if(GameLogic.GetInstance() != null)
		{
			_targetKills = GameLogic.GetInstance().GetTotalKills();
			_targetWarpstone = GameLogic.GetInstance().GetCurrency();

			if(AchievementsAndLeaderboards.RecordLocalLeaderboard("kills", _targetKills))
			{
				oKillHigh.gameObject.SetActive(true);
			}

			AchievementsAndLeaderboards.RefreshScore("kills", _targetKills, RefreshKillsCallback);

			if(AchievementsAndLeaderboards.RecordLocalLeaderboard("warpstone", _targetWarpstone))
			{
				oWarpstoneHigh.gameObject.SetActive(true);
			}
			
			AchievementsAndLeaderboards.RefreshScore("warpstone", _targetWarpstone, RefreshWarpstoneCallback);
		}

		// *****
		
		_warpstone.playerScore = _targetWarpstone;
		// playerScore lets FormatLeaderboards highlight a matching local row, or write the player
		// into the sixth row when nobody above matched.
		_kills.playerScore = _targetKills;
		_distance.playerScore = _targetDistance;

		// *****

		Analytics.CustomEvent("Results", new Dictionary<string, object>
		{
			{"currency", _targetWarpstone},
			{"distance", _targetDistance},
			{"kills", _targetKills}
		});

		// *****

		ActionDistance();

		// *****

		_switchType = false;
	}

	// ********************************************************************************

	private void ActionRestart()
	{
		// Inputs are disabled before the transition starts; TransitionForward leads to the screen
		// used for Restart.
		InputManager.DisableInputs();

		TransitionForward(null);
	}

	private void ActionQuit()
	{
		InputManager.DisableInputs();
		
		TransitionBackward();
	}
	
	// ********************************************************************************
	
	private void ActionLocal()
	{
		// Changing the source keeps the current stat and passes false, so the first revealed row
		// plays BELL rather than THUD.
		_localLeaderboards = true;
		
		oLocal.Check();
		oSocial.Uncheck();
		
		RestartLeaderboardTransition(false);
	}
	
	private void ActionWorldwide()
	{
		_localLeaderboards = false;

		oLocal.Uncheck();
		oSocial.Check();

		RestartLeaderboardTransition(false);
	}
	
	// ********************************************************************************
	
	private void FormatLeaderboardTitle()
	{
		// The localisation key is built from the stat and the source. For example, KILLS in local
		// mode gives STR_RESULTS_BEST_KILLS_LOCAL, and the player's name fills {0}.
		string extra = "";
		string template = "";
		
		switch(_leaderboardType)
		{
			case Leaderboards.DISTANCE: template = "STR_RESULTS_BEST_DISTANCE"; break;
			case Leaderboards.KILLS: template = "STR_RESULTS_BEST_KILLS"; break;
			case Leaderboards.WARPSTONE: template = "STR_RESULTS_BEST_WARPSTONE"; break;
		}
		
		if(_localLeaderboards)
		{
			extra = "_LOCAL";
		}
		
		oLeaderboardTitle.text = string.Format(Localization.Get(template + extra), GameState.GetInstance().PlayerName);
	}

	// ********************************************************************************
	
	private void ActionDistance()
	{
		_leaderboardType = Leaderboards.DISTANCE;
		
		oDistanceCheck.Check();
		oKillCheck.Uncheck();
		oWarpstoneCheck.Uncheck();
		
		// Local rows are reloaded on every tab choice. The online board is queried again only if
		// its last attempt finished invalid, so a pending or successful query is not repeated.
		RetrieveLocalLeaderboards("distance");
		
		if(_distance.isDone && !_distance.isValid)
		{
			QueryDistanceLeaderboards();
		}
		
		RestartLeaderboardTransition(true);
	}
	
	private void ActionKills()
	{
		_leaderboardType = Leaderboards.KILLS;
		
		oDistanceCheck.Uncheck();
		oKillCheck.Check();
		oWarpstoneCheck.Uncheck();
		
		RetrieveLocalLeaderboards("kills");
		
		if(_kills.isDone && !_kills.isValid)
		{
			QueryKillLeaderboards();
		}
		
		RestartLeaderboardTransition(true);
	}
	
	private void ActionWarpstone()
	{
		_leaderboardType = Leaderboards.WARPSTONE;
		
		oDistanceCheck.Uncheck();
		oKillCheck.Uncheck();
		oWarpstoneCheck.Check();
		
		RetrieveLocalLeaderboards("warpstone");
		
		if(_warpstone.isDone && !_warpstone.isValid)
		{
			QueryWarpstoneLeaderboards();
		}
		
		RestartLeaderboardTransition(true);
	}
	
	// ********************************************************************************
	
	private void RestartLeaderboardTransition(bool switchType)
	{
		// Hides every row, then formats the rows and title for the new selection.
		_switchType = switchType;
		
		ClearLeaderboard();
		FormatLeaderboards();
		FormatLeaderboardTitle();
		
		// Enum order makes this a position test. If the reveal had reached any row, it rewinds so
		// the rows reappear one by one. Earlier steps are left alone, because the rows are
		// formatted again at LEADERBOARD_LINE1 anyway.
		if(_step > Step.LEADERBOARD_DELAY)
		{
			_step = Step.LEADERBOARD_DELAY;
		}
	}
	
	#region Transitions

	protected override void StartAnimatingIn()
	{
		// Time.timeScale 0 pauses the game behind the results. There is no entrance animation, so
		// the reveal starts at once.
		Time.timeScale = 0f;
		
		FinishAnimatingIn();
	}

	protected override void FinishAnimatingIn()
	{
		base.FinishAnimatingIn();

		// Leaving NONE starts the Update state machine, and StartStep stamps _lastTime for the
		// first delay.
		_step = Step.FIRST;
		
		StartStep();
	}

	protected override void StartAnimatingOut()
	{
		UIController.GetInstance().ClearTutorialPointer();
		
		// Music stops only on the backward transition used by Quit; Restart goes forward and keeps
		// it.
		if(!_forward)
		{
			SoundManager.StopMusic();
		}
		
		// Time scale is restored before game logic is stopped and the fade to black begins;
		// FinishAnimatingOut runs when the fade completes.
		Time.timeScale = 1f;
		
		if(GameLogic.GetInstance() != null)
		{
			GameLogic.GetInstance().Stop();
		}

		UIController.GetInstance().FadeToBlack(FinishAnimatingOut, true);
	}

	#endregion

	// ********************************************************************************

	private void Update()
	{
		// Each frame either waits (Delay) or counts (GenericCount). Both call IncreaseStep when
		// finished, and IncreaseStep runs StartStep for the new step's setup.
		switch(_step)
		{
			// Step.FIRST has the same value as DISTANCE_DELAY, so this is the wait before the
			// distance counter.
			case Step.FIRST:
			{
				Delay(DistanceDelay);
				
				break;
			}
			case Step.DISTANCE_COUNT:
			{
				_currentDistance = GenericCount(_currentDistance, 0, _targetDistance, DistanceDuration, oDistanceCount, true);
				break;
			}
			case Step.WARPSTONE_DELAY:
			{
				Delay(WarpstoneDelay);
				break;
			}
			case Step.WARPSTONE_COUNT:
			{
				_currentWarpstone = GenericCount(_currentWarpstone, _originWarpstone, _targetWarpstone, WarpstoneDuration, oWarpstoneCount, false);
				oWarpstoneTotal.text = Utils.FormatLargeInteger(_currencyBefore + _currentWarpstone);
				break;
			}
			case Step.KILLS_DELAY:
			{
				Delay(KillsDelay);
				break;
			}
			case Step.KILLS_COUNT:
			{
				_currentKills = GenericCount(_currentKills, 0, _targetKills, KillsDuration, oKillCount, false);
				break;
			}
			case Step.LEADERBOARD_DELAY:
			{
				AchievementsAndLeaderboards.Leaderboard leaderboard = null;

				switch(_leaderboardType)
				{
					case Leaderboards.DISTANCE: leaderboard = _distance; break;
					case Leaderboards.KILLS: leaderboard = _kills; break;
					case Leaderboards.WARPSTONE: leaderboard = _warpstone; break;
				}

				// In online mode the reveal holds here until the selected board's callbacks set
				// isDone, whether the result is valid or not; local mode waits only the delay.
				if(leaderboard.isDone || _localLeaderboards)
				{
					Delay(LeaderboardDelay);
				}
				break;
			}
			case Step.LEADERBOARD_LINE1:
			case Step.LEADERBOARD_LINE2:
			case Step.LEADERBOARD_LINE3:
			case Step.LEADERBOARD_LINE4:
			case Step.LEADERBOARD_LINE5:
			case Step.LEADERBOARD_LINE6:
			{
				Delay(LineDelay);
				break;
			}
			case Step.DONE:
			{
				break;
			}
		}
	}
	
	private void Delay(float delay)
	{
		// The comparison is strict. With _lastTime 10.0 and delay 0.25, the step advances on the
		// first frame after 10.25.
		if(RealTime.time > _lastTime + delay)
		{
			IncreaseStep(1);
		}
	}
	
	private int GenericCount(int current, int origin, int target, float duration, UILabel label, bool isDistance)
	{
		// The shown value is whatever Utils.CountTowardsTarget returns for this frame; the step
		// advances only on the frame it equals target exactly.
		int count = Utils.CountTowardsTarget(current, origin, target, duration);

		if(isDistance)
		{
			label.text = Utils.FormatDistance(count, true, true);
		}else{
			label.text = "x " + Utils.FormatLargeInteger(count);
		}

		if(count == target)
		{
			IncreaseStep(1);
		}

		return count;
	}
	
	// ********************************************************************************
	
	private void IncreaseStep(int delta = 1)
	{
		// Casting the sum back to Step relies on consecutive members. Advancing from
		// LEADERBOARD_LINE6 reaches DONE, where Update and StartStep do nothing further.
		_step = (Step)(((int)_step) + delta);
		
		StartStep();
	}
	
	private void StartStep()
	{
		// Runs once on entering a step. Delay steps stamp _lastTime, count steps play a thud and
		// clear their label, and row steps reveal one row.
		switch(_step)
		{
			case Step.FIRST:
			{
				_lastTime = RealTime.time;
				break;
			}
			case Step.DISTANCE_COUNT:
			{
				SoundManager.PlaySfxById(SoundEffects.Sfx.THUD);
				
				oDistanceCount.text = "";
				break;
			}
			case Step.WARPSTONE_DELAY:
			{
				_lastTime = RealTime.time;
				break;
			}
			case Step.WARPSTONE_COUNT:
			{
				SoundManager.PlaySfxById(SoundEffects.Sfx.THUD);

				oCurrency.gameObject.SetActive(true);

				oWarpstoneCount.text = "";
				break;
			}
			case Step.KILLS_DELAY:
			{
				_lastTime = RealTime.time;
				break;
			}
			case Step.KILLS_COUNT:
			{
				SoundManager.PlaySfxById(SoundEffects.Sfx.THUD);

				oKillCount.text = "";
				break;
			}
			case Step.LEADERBOARD_DELAY:
			{
				_lastTime = RealTime.time;

				// When the tutorial asks to point at Quit, the pointer is placed over the Quit
				// button with a fixed horizontal offset.
				if(TutorialManager.GetInstance().PointToQuit())
				{
					Vector2 offset = Vector2.zero;
					offset.x = 209f; // hack
					
					UIController.GetInstance().SetTutorialPointer(oQuit.transform.position, offset, 1f, -200f);
				}

				break;
			}
			case Step.LEADERBOARD_LINE1:
			{
				// THUD follows a stat tab change. BELL plays for the first reveal and for source
				// toggles, because Start resets _switchType to false after ActionDistance set it
				// to true.
				if(_switchType)
				{
					SoundManager.PlaySfxById(SoundEffects.Sfx.THUD);
				}else{
					SoundManager.PlaySfxById(SoundEffects.Sfx.BELL);
				}

				// Formatting again here picks up online results that arrived after the tab was
				// chosen.
				FormatLeaderboards();
				
				oRanks[0].gameObject.SetActive(true);

				break;
			}
			case Step.LEADERBOARD_LINE2:
			{
				oRanks[1].gameObject.SetActive(true);
				break;
			}
			case Step.LEADERBOARD_LINE3:
			{
				oRanks[2].gameObject.SetActive(true);
				break;
			}
			case Step.LEADERBOARD_LINE4:
			{
				oRanks[3].gameObject.SetActive(true);
				break;
			}
			case Step.LEADERBOARD_LINE5:
			{
				oRanks[4].gameObject.SetActive(true);
				break;
			}
			case Step.LEADERBOARD_LINE6:
			{
				// The separator's visibility is decided only now, together with the last row.
				oSeparator.enabled = _leaderboardSeparator;
				
				oRanks[5].gameObject.SetActive(true);
				break;
			}
			case Step.DONE:
			{
				break;
			}
		}
	}

	// ********************************************************************************
	
	private void AllocateLeaderboards()
	{
		// Six matches the six row widgets, the six LEADERBOARD_LINE steps and the six scores
		// requested in QueryLeaderboard.
		int size = 6;

		_warpstone = new AchievementsAndLeaderboards.Leaderboard(size);
		_kills = new AchievementsAndLeaderboards.Leaderboard(size);
		_distance = new AchievementsAndLeaderboards.Leaderboard(size);
		
		_localScores = new AchievementsAndLeaderboards.Score[size];
		
		for(int i=0; i<size; i++)
		{
			_localScores[i] = new AchievementsAndLeaderboards.Score();
		}
		
		// *****
		
		_warpstone.unitSingular = "";
		_warpstone.unitPlural = "";
		_warpstone.showIcon = true;
		
		// Units are appended directly to each score text, so kill units carry a leading space.
		// Warpstone gets no unit and shows the currency icon instead.
		_kills.unitSingular = " " + Localization.Get("STR_KILLS");
		_kills.unitPlural = " " + Localization.Get("STR_KILLS_PLURAL");
		_kills.showIcon = false;
		
		_distance.unitSingular = Localization.Get("STR_METERS_SHORT");
		_distance.unitPlural = Localization.Get("STR_METERS_SHORT");
		_distance.showIcon = false;
	}

	#region Callbacks
	
	private void ReceiveDistanceLeaderboards(bool success)
	{
		ReceiveLeaderboard(_distance, success, ReceiveDistanceUsers);
	}
	
	private void ReceiveKillLeaderboards(bool success)
	{
		ReceiveLeaderboard(_kills, success, ReceiveKillUsers);
	}
	
	private void ReceiveWarpstoneLeaderboards(bool success)
	{
		ReceiveLeaderboard(_warpstone, success, ReceiveWarpstoneUsers);
	}
	
	/// <summary>
	/// On success, copies up to cachedScores.Length scores into the cache and requests their user
	/// profiles; the board becomes done and valid only when ReceiveUsers runs. A failure or a null
	/// score list marks it done and invalid, which FormatLeaderboards shows as the error text.
	/// </summary>
	private void ReceiveLeaderboard(AchievementsAndLeaderboards.Leaderboard leaderboard, bool success, Action<UnityEngine.SocialPlatforms.IUserProfile[]> callback)
	{
		if(success)
		{
			if(leaderboard.leaderboard.scores != null)
			{
				int count = Mathf.Min(leaderboard.cachedScores.Length, leaderboard.leaderboard.scores.Length);
				string[] userIds = new string[count];

				CacheLeaderboardScores(leaderboard, leaderboard.leaderboard.scores, userIds);

				AchievementsAndLeaderboards.QueryUsersAsync(userIds, callback);
			}else{
				leaderboard.isDone = true;
				leaderboard.isValid = false;
			}
		}else{
			leaderboard.isDone = true;
			leaderboard.isValid = false;
		}
	}
	
	private void CacheLeaderboardScores(AchievementsAndLeaderboards.Leaderboard leaderboard, UnityEngine.SocialPlatforms.IScore[] scores, string[] userIds)
	{
		// Each score goes to the slot for its rank, so rank 1 lands in cachedScores[0] and rank 6
		// in cachedScores[5] whatever the arrival order. The name is set to the user id until
		// ReceiveUsers finds a matching profile, and userIds collects the ids in arrival order.
		for(int i=0; i<userIds.Length; i++)
		{
			int rank = scores[i].rank;
			rank --;
			
			leaderboard.cachedScores[rank].score = (int)(scores[i].value);
			leaderboard.cachedScores[rank].name = scores[i].userID;
			leaderboard.cachedScores[rank].id = scores[i].userID;
			
			DebugLog("Received " + scores[i].userID + " " + scores[i].value);

			userIds[i] = scores[i].userID;
		}
	}
	
	private void ReceiveDistanceUsers(UnityEngine.SocialPlatforms.IUserProfile[] users)
	{
		ReceiveUsers(_distance, users);
	}
	
	private void ReceiveKillUsers(UnityEngine.SocialPlatforms.IUserProfile[] users)
	{
		ReceiveUsers(_kills, users);
	}
	
	private void ReceiveWarpstoneUsers(UnityEngine.SocialPlatforms.IUserProfile[] users)
	{
		ReceiveUsers(_warpstone, users);
	}
	
	private void ReceiveUsers(AchievementsAndLeaderboards.Leaderboard leaderboard, UnityEngine.SocialPlatforms.IUserProfile[] users)
	{
		// Names are matched by id against every cached row, and each row's isPlayer flag is
		// recomputed. After the loop the board is marked done and valid, even if some ids had no
		// profile.
		for(int i=0; i<users.Length; i++)
		{
			for(int j=0; j<leaderboard.cachedScores.Length; j++)
			{
				if(leaderboard.cachedScores[j].id == users[i].id)
				{
					leaderboard.cachedScores[j].name = users[i].userName;
				}

				leaderboard.cachedScores[j].isPlayer = AchievementsAndLeaderboards.IsPlayer(leaderboard.cachedScores[j].id);
			}
		}
		
		leaderboard.isDone = true;
		leaderboard.isValid = true;
	}
	
	#endregion

	// ********************************************************************************
	
	private void QueryDistanceLeaderboards()
	{
		QueryLeaderboard("distance", _distance, ReceiveDistanceLeaderboards);
	}
	
	private void QueryKillLeaderboards()
	{
		QueryLeaderboard("kills", _kills, ReceiveKillLeaderboards);
	}
	
	private void QueryWarpstoneLeaderboards()
	{
		QueryLeaderboard("warpstone", _warpstone, ReceiveWarpstoneLeaderboards);
	}
	
	private void QueryLeaderboard(string name, AchievementsAndLeaderboards.Leaderboard leaderboard, Action<bool> callback)
	{
		// When not signed in, nothing is queried and the board's flags are left unchanged.
		if(AchievementsAndLeaderboards.SignedInToGameServices())
		{
			string leaderboardId = AchievementsAndLeaderboards.GetLeaderboardID(name);
			
			// Flags are reset to pending before the request, so Update waits at LEADERBOARD_DELAY
			// and FormatLeaderboards shows the please-wait text.
			leaderboard.isDone = false;
			leaderboard.isValid = false;
			leaderboard.leaderboard = AchievementsAndLeaderboards.CreateLeaderboard(leaderboardId, 1, 6);

			if(leaderboard.leaderboard != null)
			{
				// fetch them
				GooglePlayGames.PlayGamesPlatform.Instance.LoadScores(
					leaderboardId,
					LeaderboardStart.TopScores,
					6,
					LeaderboardCollection.Public,
					LeaderboardTimeSpan.AllTime,
					(scoreData) =>
					{
						// On success, the board name picks which per-board user callback finishes
						// the chain. On failure, the Receive...Leaderboards wrapper marks the
						// board done and invalid.
						bool success = scoreData.Valid;
						
						if(success)
						{
							int count = Mathf.Min(leaderboard.cachedScores.Length, scoreData.Scores.Length);
							string[] userIds = new string[count];
							
							CacheLeaderboardScores(leaderboard, scoreData.Scores, userIds);
							
							switch(name)
							{
								case "kills": AchievementsAndLeaderboards.QueryUsersAsync(userIds, ReceiveKillUsers); break;
								case "distance": AchievementsAndLeaderboards.QueryUsersAsync(userIds, ReceiveDistanceUsers); break;
								case "warpstone": AchievementsAndLeaderboards.QueryUsersAsync(userIds, ReceiveWarpstoneUsers); break;
								default: break;
							}
						}else{
							callback(false);
						}
					}
				);
			}
		}
	}

	// ********************************************************************************
	
	private void RetrieveLocalLeaderboards(string leaderboard)
	{
		bool found = false;

		// GetLocalLeaderboard fills each row's score and name by index, 0 to 5.
		for(int i=0; i<_localScores.Length; i++)
		{
			int target = 0;
			
			_localScores[i].score = AchievementsAndLeaderboards.GetLocalLeaderboard(leaderboard, i, out _localScores[i].name);
			
			switch(leaderboard)
			{
				case "distance": target = _targetDistance; break;
				case "kills": target = _targetKills; break;
				case "warpstone": target = _targetWarpstone; break;
			}
			
			// Only the first row whose score equals this run's value is flagged as the player.
			// With distance 420 and rows 900, 420, 420, only index 1 is flagged.
			if(!found && _localScores[i].score == target)
			{
				_localScores[i].isPlayer = true;
				found = true;
			}else{
				_localScores[i].isPlayer = false;
			}
		}
	}

	// ********************************************************************************

	private void ClearLeaderboard()
	{
		// Hides the table, the message and every row; FormatLeaderboards and the LINE steps turn
		// them back on.
		oLeaderboard.SetActive(false);
		oNoLeaderboard.enabled = false;
		oSeparator.enabled = false;
		
		for(int i=0; i<oRanks.Length; i++)
		{
			oRanks[i].gameObject.SetActive(false);
		}
	}
	
	private void FormatLeaderboards()
	{
		bool foundPlayer = false;
		bool drawLeaderboard = false;
		
		int playerScore;
		string singular;
		string plural;
		AchievementsAndLeaderboards.Score[] scores;
		AchievementsAndLeaderboards.Leaderboard leaderboard = null;
		
		switch(_leaderboardType)
		{
			case Leaderboards.DISTANCE: leaderboard = _distance; break;
			case Leaderboards.KILLS: leaderboard = _kills; break;
			case Leaderboards.WARPSTONE: leaderboard = _warpstone; break;
		}
		
		singular = leaderboard.unitSingular;
		plural = leaderboard.unitPlural;
		scores = leaderboard.cachedScores;
		playerScore = leaderboard.playerScore;
		
		// Local mode always draws from _localScores. Online mode draws only a board that is done
		// and valid. Otherwise it shows, in this order of checks, the not-signed-in, error or
		// please-wait message.
		if(_localLeaderboards)
		{
			DebugLog("Format local leaderboards");
			
			scores = _localScores;
			drawLeaderboard = true;
		}else{
			DebugLog("Format remote leaderboards");
			
			if(!AchievementsAndLeaderboards.SignedInToGameServices())
			{
				oNoLeaderboard.text = Localization.Get("STR_NO_LEADERBOARD_GOOGLEPLAY");
			}else if(leaderboard.isDone && !leaderboard.isValid)
			{
				oNoLeaderboard.text = Localization.Get("STR_NO_LEADERBOARD_ERROR");
			}else if(!leaderboard.isDone)
			{
				oNoLeaderboard.text = Localization.Get("STR_NO_LEADERBOARD_PLEASE_WAIT");
			}else{
				drawLeaderboard = true;
			}
		}
		
		oLeaderboard.SetActive(drawLeaderboard);
		oNoLeaderboard.enabled = !drawLeaderboard;
		
		if(drawLeaderboard)
		{
			Color defaultTopColor = Utils.ColorRGB(112f, 64f, 14f, 255f);
			Color defaultBottomColor = Utils.ColorRGB(109f, 26f, 6f, 255f);
			
			Color playerTopColor = Utils.ColorRGB(6f, 109f, 28f, 255f);
			Color playerBottomColor = Utils.ColorRGB(6f, 109f, 28f, 255f);

			oSeparator.enabled = false;
			_leaderboardSeparator = false;
			
			for(int i=0; i<scores.Length; i++)
			{
				int rank = i + 1;

				bool isPlayer = false;
				
				int score = scores[i].score;
				string name = scores[i].name;
				
				// A score of -1 marks an empty row, shown with a dash for the name and a blank
				// score.
				if(score == -1)
				{
					oNames[i].text = "-";
					oRanks[i].text = rank.ToString();
					oScores[i].text = "";
					
				}else{
					oNames[i].text = name;
					oRanks[i].text = rank.ToString();
					oScores[i].text = Utils.FormatLargeInteger(score);
					
					// The player is detected in this order: the row's own isPlayer flag, then in
					// local mode the first row whose score equals playerScore. Failing both, the
					// sixth row is overwritten with the player's name, a "-" rank and playerScore,
					// and the separator is turned on.
					if(scores[i].isPlayer)
					{
						isPlayer = true;
						foundPlayer = true;
					}else{
						if(_localLeaderboards && !foundPlayer && score == playerScore)
						{
							isPlayer = true;
							foundPlayer = true;
						}else{
							if(i == (Step.LEADERBOARD_LINE6 - Step.LEADERBOARD_LINE1) && !foundPlayer)
							{
								isPlayer = true;
								foundPlayer = true;
								
								oNames[i].text = GameState.GetInstance().PlayerName;
								oRanks[i].text = "-";
								oScores[i].text = Utils.FormatLargeInteger(playerScore);
								
								_leaderboardSeparator = true;
							}
						}
					}
				}
				
				// Scores below 2, including 0 and the -1 of empty rows, take the singular unit;
				// for example 1 kill but 2 kills.
				if(score < 2)
				{
					oScores[i].text = oScores[i].text + singular;
				}else{
					oScores[i].text =  oScores[i].text + plural;
				}

				oIcons[i].enabled = leaderboard.showIcon;
				
				if(leaderboard.showIcon)
				{
					oScores[i].text = oScores[i].text + "    ";
				}

				// Player rows use the player colours and all other rows the defaults, set every
				// time so reused rows do not keep an old highlight.
				if(isPlayer)
				{
					oRanks[i].color = playerTopColor;
					oNames[i].color = playerBottomColor;
					oScores[i].color = playerTopColor;
				}else{
					oRanks[i].color = defaultBottomColor;
					oNames[i].color = defaultTopColor;
					oScores[i].color = defaultBottomColor;
				}
			}
		}
	}
	
	// ********************************************************************************
	
	private void RefreshDistanceCallback(bool success)
	{
		// After a successful submission the online board is queried. On failure it is marked done
		// and invalid, which lets LEADERBOARD_DELAY proceed and makes FormatLeaderboards show the
		// error text.
		if(success)
		{
			DebugLog("RefreshDistanceCallback success");
			
			QueryDistanceLeaderboards();
		}else{
			_distance.isDone = true;
			_distance.isValid = false;
		}
	}
	
	private void RefreshKillsCallback(bool success)
	{
		if(success)
		{
			DebugLog("RefreshKillsCallback success");
			
			QueryKillLeaderboards();
		}else{
			_kills.isDone = true;
			_kills.isValid = false;
		}
	}
	
	private void RefreshWarpstoneCallback(bool success)
	{
		if(success)
		{
			DebugLog("RefreshWarpstoneCallback success");
			
			QueryWarpstoneLeaderboards();
		}else{
			_warpstone.isDone = true;
			_warpstone.isValid = false;
		}
	}

	// ********************************************************************************

	private void DebugLog(string message)
	{
	}
}
