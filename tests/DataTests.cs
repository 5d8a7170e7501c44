/*
 * Starts the data managers the way the scene does and checks what they keep and answer: the saved
 * game and its JSON file, the loaded data files, tutorial steps, local leaderboards, the player
 * name, upgrades, region costs, missions, restored purchases and the rate prompt. Most tests build
 * the managers through StartGame; the purchase and rate-prompt tests use the full main menu
 * instead. Engine.Reset followed by a new start is how a test checks what survived in the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Saved game, game data, tutorial, local leaderboards, restored purchases and the rate prompt, through
// the managers as the game starts them.
public class DataTests
{
	// The managers as the scene holds them: GameState starts itself on the first frame; the others
	// are begun and completed as UIController does.
	static GameState StartGame()
	{
		GameObject go = new GameObject("Managers");
		GameState gs = go.AddComponent<GameState>();
		// Kept as BaseManager so that all three go through the same two phases.
		BaseManager[] managers = { go.AddComponent<TutorialManager>(), go.AddComponent<MapManager>(), go.AddComponent<MissionManager>() };
		Engine.Tick();
		// Every manager is begun before any is completed.
		foreach (BaseManager m in managers) m.BeginInitialization();
		foreach (BaseManager m in managers) m.CompleteInitialization();
		return gs;
	}

	static string SaveFile { get { return Path.Combine(Application.persistentDataPath, "GameState"); } }

	[Fact]
	public void SavedGameIsWrittenAsIndentedJsonAndLoadedOnTheNextStart()
	{
		TestEnv.Fresh();
		GameState gs = StartGame();
		gs.PlayerName = "  Queek ";
		gs.AddCurrency(40);
		gs.AddCurrency(-15);
		gs.RecordKills(new Dictionary<string, int> { { "pikeman", 3 } });
		gs.RecordKills(new Dictionary<string, int> { { "pikeman", 2 }, { "troll", 1 } });
		gs.AdvanceStory("rat_lord");
		gs.SetMissionForRegion(Regions.Id.EMPIRE, 2, 3);
		gs.AddDLC("dlc_sandkings");
		// Pausing the application writes the save file.
		Engine.SendToAll("OnApplicationPause", true);

		string text = File.ReadAllText(SaveFile);
		// Two-space indented JSON; 40 - 15 gives the 25 stored, and the client version is saved
		// beside it.
		Assert.Contains("\n  \"Currency\": 25,", text);
		Assert.Contains("\"Client\": \"1.1.2\"", text);

		Engine.Reset();
		gs = StartGame();
		Assert.Equal("Queek", gs.PlayerName);
		Assert.Equal(25, gs.Currency);
		// Kills add up across calls: 3 + 2 = 5 pikemen.
		Assert.Equal(5, gs.GetNumKills("pikeman"));
		Assert.Equal(1, gs.GetNumKills("troll"));
		Assert.Equal(1, gs.GetStoryProgress("rat_lord"));
		// Setting mission 2 for a region starts it with progress 0 and counts one mission started.
		Assert.Equal(2, gs.GetMissionForRegion(Regions.Id.EMPIRE));
		Assert.Equal(0, gs.GetMissionProgressForRegion(Regions.Id.EMPIRE).progress);
		Assert.Equal(1, gs.GetNumMissionsStarted());
		// DLC ids are compared without regard to case: added as "dlc_sandkings", found as
		// "DLC_SandKings".
		Assert.True(gs.HasUnprocessedDLC("DLC_SandKings"));
		gs.SetAllDLCProcessed();
		Assert.False(gs.HasUnprocessedDLC("DLC_SANDKINGS"));

		// Reset restores the defaults and rewrites the file, so the old name is gone from disk
		// too.
		gs.ResetState();
		Assert.Equal(0, gs.Currency);
		Assert.Equal("Biskit", gs.PlayerName);
		Assert.Equal(0, gs.GetStoryProgress("rat_lord"));
		Assert.DoesNotContain("Queek", File.ReadAllText(SaveFile));
	}

	[Fact]
	public void DataFilesLoadAndMapManagerAnswersForRegionsAndWarlords()
	{
		TestEnv.Fresh();
		StartGame();
		// One region entry for each Regions.Id below MAX.
		Assert.Equal((int)Regions.Id.MAX, Regions.Load().List.Count);
		Assert.Equal(0, Missions.Load().List[0].Id);
		Assert.Equal(10, Upgrades.Load().List.Length);
		Assert.Contains(Things.Load().list, t => t.Category == "SKAVEN" && t.Id == "ratgrunt");
		Assert.Contains(Things.Load().list, t => t.Bundle == "things");
		Assert.Equal("rat_lord", Campaign.Load().List["rat_lord_001_01"].Warlord);
		Assert.Equal("DLC_SANDKINGS", Purchases.Load().List[0].StringParam);

		MapManager map = MapManager.GetInstance();
		Assert.Equal("human_captain", map.GetStarterWarlord(Regions.Id.EMPIRE));
		Assert.Equal("dead_lord", map.GetNonStarterWarlord(Regions.Id.VAMPIRE_COUNTS));
		Assert.Null(map.GetDLCWarlord(Regions.Id.EMPIRE));
		Assert.Equal("sand_king", map.GetDLCWarlord(Regions.Id.TOMB_KINGS_EAST));
		Warlords.WarlordInfo info = map.GetWarlordInfo("human_captain");
		Assert.Equal("HUMANS", info.Faction);
		// The warlord's stored colour decodes to 47, 93, 168 out of 255, fully opaque.
		Assert.Equal(new Color(47 / 255f, 93 / 255f, 168 / 255f, 1f), Utils.DecodeColor(info.Color));
	}

	[Fact]
	public void TutorialWalksItsStepsAsTheScreensReportThem()
	{
		TestEnv.Fresh();
		StartGame();
		TutorialManager tm = TutorialManager.GetInstance();
		Assert.True(tm.ShouldPlayFirstRegion());
		Assert.True(tm.IsStoreLocked());
		// Early BuyRegion and EnterThings calls do not advance the first step.
		tm.BuyRegion();
		tm.EnterThings("SKAVEN");
		Assert.True(tm.ShouldPlayFirstRegion());

		// Each EnterResults advances: first to quitting and buying a region, then, after the
		// purchase, to leaving the map and pointing at Skaven.
		tm.EnterResults();
		Assert.True(tm.PointToQuit());
		Assert.True(tm.ShouldBuyRegion());
		tm.BuyRegion();
		Assert.True(tm.ShouldPlaySecondRegion());
		tm.EnterResults();
		Assert.True(tm.PointToExitMap());
		Assert.True(tm.PointToSkaven());
		// Entering any category but Skaven keeps the hand on Skaven; Skaven ends the tutorial and
		// unlocks the store.
		tm.EnterThings("DEAD");
		Assert.True(tm.PointToSkaven());
		tm.EnterThings("SKAVEN");
		Assert.True(tm.IsTutorialDone());
		Assert.False(tm.IsStoreLocked());
		Assert.True(tm.PointToExitThings());
		// Once done, a later results screen leaves the tutorial done and clears the pointer to
		// exit Things.
		tm.EnterResults();
		Assert.True(tm.IsTutorialDone());
		Assert.False(tm.PointToExitThings());

		tm.ResetTutorial();
		Assert.False(tm.IsTutorialDone());
		Assert.True(tm.ShouldPlayFirstRegion());
	}

	[Fact]
	public void LocalLeaderboardRanksRunsWithThePlayersName()
	{
		TestEnv.Fresh();
		StartGame().PlayerName = "Ikit";
		// Recording returns true only for a new top score: 120 first, then 300; 50 is kept but
		// returns false.
		Assert.True(AchievementsAndLeaderboards.RecordLocalLeaderboard("kills", 120));
		Assert.True(AchievementsAndLeaderboards.RecordLocalLeaderboard("kills", 300));
		Assert.False(AchievementsAndLeaderboards.RecordLocalLeaderboard("kills", 50));

		string name;
		// Ranks past the stored entries give -1.
		int[] expected = { 300, 120, 50, -1, -1, -1 };
		for (int i = 0; i < expected.Length; i++)
		{
			Assert.Equal(expected[i], AchievementsAndLeaderboards.GetLocalLeaderboard("kills", i, out name));
		}
		AchievementsAndLeaderboards.GetLocalLeaderboard("kills", 1, out name);
		Assert.Equal("Ikit", name);
		// A board never recorded gives -1 for its first rank.
		Assert.Equal(-1, AchievementsAndLeaderboards.GetLocalLeaderboard("distance", 0, out name));

		Assert.False(AchievementsAndLeaderboards.RecordLocalLeaderboard("kills", 10));
		Assert.True(AchievementsAndLeaderboards.RecordLocalLeaderboard("kills", 400));
		// 400, 300, 120, 50, 10: rank 4 holds 10; three 5s then fill rank 5, so at least six
		// entries are kept.
		Assert.Equal(10, AchievementsAndLeaderboards.GetLocalLeaderboard("kills", 4, out name));
		for (int i = 0; i < 3; i++) AchievementsAndLeaderboards.RecordLocalLeaderboard("kills", 5);
		Assert.Equal(5, AchievementsAndLeaderboards.GetLocalLeaderboard("kills", 5, out name));
		Assert.Equal(400, AchievementsAndLeaderboards.GetLocalLeaderboard("kills", 0, out name));
	}

	[Fact]
	public void PlayerNameIsTrimmedCutAndNeverBlank()
	{
		TestEnv.Fresh();
		GameState gs = StartGame();
		gs.PlayerName = "ABCDEFGHIJKLMNOPQRST";
		// 20 characters are cut to the first 13 and "..."; 16 are kept whole.
		Assert.Equal("ABCDEFGHIJKLM...", gs.PlayerName);
		gs.PlayerName = "ABCDEFGHIJKLMNOP";
		Assert.Equal("ABCDEFGHIJKLMNOP", gs.PlayerName);
		gs.PlayerName = "   ";
		// A blank name falls back to the default.
		Assert.Equal("Biskit", gs.PlayerName);
	}

	[Fact]
	public void UpgradesCountTheirEffectsAndVisualsNeedAnUnlockedLevel()
	{
		TestEnv.Fresh();
		GameState gs = StartGame();
		Upgrades.UpgradeInfo wheel = Array.Find(Upgrades.Load().List, u => u.Part == UIDoomWheel.Part.WHEEL.ToString());
		Upgrades.UpgradeInfo fuel = Array.Find(Upgrades.Load().List, u => u.Part == UIDoomWheel.Part.FUEL.ToString());
		gs.UnlockUpgrade(wheel, 1);
		gs.UnlockUpgrade(wheel, 2);
		gs.UnlockUpgrade(wheel, 4);
		gs.UnlockUpgrade(fuel, 1);
		int health = 0, charge = 0, duration = 0;
		gs.GetUpgradeLevels(ref health, ref charge, ref duration);
		// The three wheel unlocks give health 3 and the one fuel unlock duration 1.
		Assert.Equal(new[] { 3, 0, 1 }, new[] { health, charge, duration });
		// Levels 1 and 2 count, but 4, past the missing 3, does not; the part name is matched
		// without regard to case.
		Assert.Equal(2, gs.GetHighestUpgradeLevel("wheel"));
		Assert.Equal(0, gs.GetHighestUpgradeLevel("BELL"));

		gs.SetUpgradeVisual(UIDoomWheel.Part.WHEEL, 2);
		// Only an unlocked level sets the visual: 4 is refused and keeps 2, and the bell, with
		// nothing unlocked, stays 0.
		gs.SetUpgradeVisual(UIDoomWheel.Part.WHEEL, 4);
		gs.SetUpgradeVisual(UIDoomWheel.Part.BELL, 1);
		Assert.Equal(2, gs.GetUpgradeVisual(UIDoomWheel.Part.WHEEL));
		Assert.Equal(0, gs.GetUpgradeVisual(UIDoomWheel.Part.BELL));
	}

	[Fact]
	public void RegionsCostMoreAsTheyAreUnlockedAndGetTheirStarterWarlord()
	{
		TestEnv.Fresh();
		GameState gs = StartGame();
		int[] costs = new int[3];
		Regions.Id[] regions = { Regions.Id.VAMPIRE_COUNTS, Regions.Id.BRETONNIA, Regions.Id.ORCS };
		for (int i = 0; i < regions.Length; i++)
		{
			costs[i] = gs.GetRegionUnlockCost(regions[i]);
			gs.UnlockRegion(regions[i]);
		}
		// Each unlock raises the next cost: 13, 15, then 19.
		Assert.Equal(new[] { 13, 15, 19 }, costs);
		// Three unlocks give four, so one region is unlocked from the start.
		Assert.Equal(4, gs.GetNumRegionsUnlocked());
		Assert.Equal("dead_captain", gs.GetRegionWarlord(Regions.Id.VAMPIRE_COUNTS));
		Assert.Equal("orc_captain", gs.GetRegionWarlord(Regions.Id.ORCS));
		// A region not unlocked here has no warlord.
		Assert.Null(gs.GetRegionWarlord(Regions.Id.EMPIRE));
	}

	[Fact]
	public void NewMissionsSuitTheRegionAndAreWordedWithTheirProgress()
	{
		TestEnv.Fresh();
		GameState gs = StartGame();
		MissionManager mm = MissionManager.GetInstance();
		gs.UnlockRegion(Regions.Id.EMPIRE);
		gs.UnlockRegion(Regions.Id.VAMPIRE_COUNTS);
		List<int> chosen = new List<int>();
		for (int i = 0; i < 8; i++)
		{
			int id = mm.ChooseNewMission(Regions.Id.VAMPIRE_COUNTS);
			chosen.Add(id);
			gs.SetMissionForRegion(Regions.Id.VAMPIRE_COUNTS, id, 3);
		}
		// Over eight draws for VAMPIRE_COUNTS, no dev-only mission appears and mission 1 never
		// does, while EMPIRE's new mission is 1.
		Assert.All(chosen, id => Assert.False(mm.GetMissionInfo(id).DevOnly));
		Assert.DoesNotContain(1, chosen);
		Assert.Equal(1, mm.ChooseNewMission(Regions.Id.EMPIRE));

		gs.SetMissionForRegion(Regions.Id.EMPIRE, 1, 3);
		gs.GetMissionProgressForRegion(Regions.Id.EMPIRE).progress = 4;
		// With progress shown, the count is added as (progress/target), here (4/10).
		Assert.Equal("Crush 10 pikemen (4/10)", mm.FormatMissionText(1, Regions.Id.EMPIRE, true));
		Assert.Equal("Crush 10 pikemen", mm.FormatMissionText(1, Regions.Id.EMPIRE, false));
	}

	[Fact]
	public void DataUnderGameDataComesBeforeResources()
	{
		TestEnv.Fresh();
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Game"));
		// A Missions file under Game in persistentDataPath overrides the built-in list.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "Game", "Missions"), "{\"List\":[{\"Id\":7,\"Type\":\"PLAY\"}]}");
		Assert.Equal(7, Missions.Load().List[0].Id);
	}

	[Fact]
	public void RestoredArmyIsOwnedAndItsWarlordTakesItsRegionsForFree()
	{
		TestEnv.Fresh();
		TestEnv.ToMainMenu();
		GameState gs = GameState.GetInstance();
		MapManager map = MapManager.GetInstance();
		Assert.False(gs.HasDLC("DLC_SANDKINGS"));
		Assert.Equal(13, gs.GetRegionUnlockCost(Regions.Id.TOMB_KINGS_EAST));
		Assert.Equal("dead_captain", map.GetStarterWarlord(Regions.Id.TOMB_KINGS_EAST));

		Billing.SetOwnedProducts("DLC_SANDKINGS");
		// The MTX screen is opened first; after the restore and one tick it has closed.
		UIController.GetInstance().LoadMTX();
		PurchaseManager.GetInstance().RestorePurchases();
		Engine.Tick();
		Assert.Null(GameObject.Find("MTX(Clone)"));
		// The restored DLC also makes its regions free and gives them its warlord, while
		// VAMPIRE_COUNTS keeps its usual starter.
		Assert.True(gs.HasDLC("dlc_sandkings"));
		Assert.Equal(0, gs.GetRegionUnlockCost(Regions.Id.TOMB_KINGS_EAST));
		Assert.Equal("sand_king", map.GetStarterWarlord(Regions.Id.TOMB_KINGS_EAST));
		Assert.Equal("sand_king", map.GetNonStarterWarlord(Regions.Id.TOMB_KINGS_WEST));
		Assert.Equal("dead_captain", map.GetStarterWarlord(Regions.Id.VAMPIRE_COUNTS));
	}

	[Fact]
	public void RatePromptOpensOnTheMapOncePerVersionAfterFiveMissions()
	{
		TestEnv.Fresh();
		TestEnv.ToMainMenu();
		GameState gs = GameState.GetInstance();
		gs.AdvanceStory("rat_lord");
		gs.AdvanceStory("rat_lord");
		for (int i = 0; i < 4; i++) gs.SetMissionForRegion(Regions.Id.EMPIRE, 1, 3);
		// Four missions are not enough; the fifth makes the prompt due.
		Assert.False(RateThisAppManager.ShouldShowPrompt());
		gs.SetMissionForRegion(Regions.Id.EMPIRE, 1, 3);

		// The prompt opens once the map is reached.
		TestEnv.Click("Missions");
		TestEnv.Wait(2f);
		Assert.NotNull(GameObject.Find("RateThisApp(Clone)"));
		for (int i = 0; i < 5; i++) gs.SetMissionForRegion(Regions.Id.EMPIRE, 1, 3);
		// After it has shown for this client, more missions do not bring it back; recording a
		// version other than the client's makes it due again.
		Assert.False(RateThisAppManager.ShouldShowPrompt());
		gs.RTAVersion = "1.0";
		Assert.True(RateThisAppManager.ShouldShowPrompt());
	}
}
