using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestEnv;
using State = UIController.State;

// Playing a level through the example's scene: the map's first region, the HUD, pause and results.
public class LevelTests
{
    static GameLogic Game => GameLogic.GetInstance();
    static Player Wheel => Player.GetInstance();
    static ScreenHUD HUD => UI.HUD;
    static GameState.MissionProgress Progress => Save.GetMissionProgressForRegion(Regions.Id.EMPIRE);

    // Boots to the map, gives the first region that mission and plays it until the intro starts.
    static void Play(int mission)
    {
        TestEnv.Fresh();
        ToMainMenu();
        Click("Missions");
        Wait(2f);
        Save.SetMissionForRegion(Regions.Id.EMPIRE, mission, 0);
        Click("EMPIRE");
        Engine.Tick();
        Click("Play");
        for (int i = 0; i < 300 && Game.currentState != GameLogic.State.WaitingForGo; i++) Engine.Tick();
    }

    // Gives the region another mission and restarts into it, the banner hidden.
    static void Switch(int mission)
    {
        Save.SetMissionForRegion(Regions.Id.EMPIRE, mission, 0);
        UI.MoveForward("restart");
        Wait(1f);
        HUD.Reset();
    }

    // Stops the wheel at x, for the travel counts and the distance scores.
    static void Roll(float x)
    {
        Wheel.allowInput = false;
        Wheel.transform.position = new Vector3(x, 20f, 0f);
        Engine.Tick();
    }

    [Fact]
    public void ChoosingARegionPlaysItsLevelWithTheMissionBannerAndRestartBeginsAgain()
    {
        Play(1);
        Assert.Equal("LevelForest", SceneManager.GetActiveScene().name);
        Assert.True(HUD.gameObject.activeInHierarchy);
        Assert.Equal(new Vector3(0f, 20f, 0f), Wheel.transform.position);
        Assert.Equal(CameraController.State.SEQUENCE, Game.GameCamera.state);
        Assert.False(HUD.oBanner.activeSelf);

        Wait(1f);
        Assert.Equal(State.InGame, UI.currentState);
        Assert.Equal(GameLogic.State.Active, Game.currentState);
        Assert.Equal("Crush 10 pikemen (0/10)", HUD.oBannerText.text);
        Assert.True(HUD.oProgress.gameObject.activeSelf && !HUD.oBannerDone.activeSelf);

        // Restart sends a spawned object back to its pool and one named after a main pool prefab
        // to that pool. A ribbon of blocks 30 and 20 wide: restart lays them side by side, and
        // the next restart first removes those it laid.
        GameObject spawned = new GameObject("Spawned");
        spawned.AddComponent<DespawnDistance>().Pool = GameObject.FindGameObjectWithTag("ObjectPool").GetComponent<ObjectPool>();
        MainObjectPool.GetInstance().oPrefabs = new[] { new GameObject("Boulder") };
        GameObject boulder = new GameObject("Boulder");
        RibbonGenerator ribbon = new GameObject("Ribbon").AddComponent<RibbonGenerator>();
        ribbon.oBlocks = new[] { new GameObject("Block0"), new GameObject("Block1") };
        ribbon.oBlocks[0].AddComponent<Block>().Width = 30f;
        ribbon.oBlocks[1].AddComponent<Block>().Width = 20f;
        Wheel.transform.position = new Vector3(500f, 20f, 0f);
        UI.MoveForward("restart");
        Assert.Equal(new Vector3(0f, 20f, 0f), Wheel.transform.position);
        Assert.False(spawned.activeSelf || boulder.activeSelf);
        Wait(1f);
        UI.MoveForward("restart");
        Wait(1f);
        Assert.Equal(GameLogic.State.Active, Game.currentState);
        Assert.Equal(new[] { 0f, 30f }, System.Array.ConvertAll(ribbon.GetComponentsInChildren<Block>(), b => b.transform.localPosition.x));
    }

    [Fact]
    public void LosingFocusPausesTimeAndSoundsResumeRestartAndQuitLeaveIt()
    {
        Play(1);
        Wait(1f);
        AudioSource ambient = new GameObject("Ambient").AddComponent<AudioSource>();
        ambient.PlayDelayed(0f);

        Engine.SendToAll("OnApplicationFocus", false);
        Wait(0.5f);
        Assert.Equal(State.InPause, UI.currentState);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(ambient.isPlaying);
        Assert.False(HUD.oPause.gameObject.activeSelf);

        Click("Sound");
        Click("Music");
        Assert.Equal(0f, SoundManager.GetSfxVolume() + SoundManager.GetMusicVolume());
        Assert.True(GameObject.Find("Sound").GetComponentInChildren<Checkmark>().oCross.activeSelf);

        Click("Resume");
        Wait(0.5f);
        Assert.Equal(State.InGame, UI.currentState);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ambient.isPlaying);
        Assert.True(HUD.oPause.gameObject.activeSelf);

        Wheel.transform.position = new Vector3(500f, 20f, 0f);
        Click("PauseButton");
        Wait(0.5f);
        Click("Restart");
        Wait(2f);
        Assert.Equal(GameLogic.State.Active, Game.currentState);
        Assert.True(Wheel.transform.position.x < 100f);

        Click("PauseButton");
        Wait(0.5f);
        Click("Quit");
        Wait(3f);
        Assert.Equal(State.InMap, UI.currentState);
        Assert.Null(GameObject.Find("HUD(Clone)"));
        Assert.False(Wheel.gameObject.activeSelf);
    }

    [Fact]
    public void ResultsWaitThenCountTheRunUpAndShowTheBoardsThenRestartOrQuit()
    {
        Play(1);
        Wait(1f);
        Save.TutorialStep = 5;
        Game.RecordKill("pikeman");
        Game.RecordKill("goblin");
        Game.AddCurrency(7);
        Roll(123.9f);

        UI.MoveForward("results");
        Wait(2.8f);
        Assert.Equal(State.InCooldown, UI.currentState);
        Wait(0.4f);
        Assert.Equal(State.InResults, UI.currentState);
        Assert.Equal(1, Save.GetNumKills("goblin"));
        Assert.False(HUD.gameObject.activeSelf);

        Wait(5f);
        ScreenResults r = GameObject.Find("Results(Clone)").GetComponent<ScreenResults>();
        Assert.Equal("123m|x " + (Save.Currency + 7) + "|x 2", r.oDistanceCount.text + "|" + r.oWarpstoneCount.text + "|" + r.oKillCount.text);
        Assert.True(r.oDistanceHigh.gameObject.activeSelf && r.oWarpstoneHigh.gameObject.activeSelf && r.oKillHigh.gameObject.activeSelf);
        Assert.All(r.oRanks, line => Assert.True(line.gameObject.activeSelf));
        Assert.Equal(Save.PlayerName + "|-", r.oNames[0].text + "|" + r.oNames[1].text);
        Assert.False(r.oSeparator.enabled);

        Click("Worldwide");
        Assert.Equal("Sign in to Google Play to see the online leaderboards.", r.oNoLeaderboard.text);
        Assert.True(r.oNoLeaderboard.enabled && !r.oLeaderboard.activeSelf);

        Click("Restart");
        Wait(2f);
        Assert.Equal(GameLogic.State.Active, Game.currentState);

        // Below six better runs, the player takes the last line behind a separator.
        string player = Save.PlayerName;
        Save.PlayerName = "Rival";
        for (int i = 0; i < 6; i++) AchievementsAndLeaderboards.RecordLocalLeaderboard("distance", 1000 + i);
        Save.PlayerName = player;
        Roll(50f);
        UI.MoveForward("results");
        Wait(8f);
        r = GameObject.Find("Results(Clone)").GetComponent<ScreenResults>();
        Assert.Equal("Rival|" + player + "|-", r.oNames[4].text + "|" + r.oNames[5].text + "|" + r.oRanks[5].text);
        Assert.NotEqual(r.oRanks[0].color, r.oRanks[5].color);
        Assert.True(r.oSeparator.enabled);

        Click("Quit");
        Wait(3f);
        Assert.Equal(State.InMap, UI.currentState);
    }

    // A named target raises the banner on each kill, "*" counts any enemy without a banner until
    // done, and a compound enemy counts once while its id is registered.
    [Fact]
    public void KillsCountTheNamedTargetOrAnyForStarAndCompoundEnemiesOncePerId()
    {
        Play(1);
        Wait(1f);
        HUD.Reset();
        Game.RecordKill("goblin");
        Engine.Tick();
        Assert.False(HUD.oBanner.activeSelf);
        Game.RecordKill("pikeman");
        Engine.Tick();
        Assert.Equal("Crush 10 pikemen (1/10)", HUD.oBannerText.text);
        Assert.Equal(20, HUD.oProgressBar.width);  // a tenth of its 200 wide frame
        for (int i = 0; i < 9; i++) Game.RecordKill("pikeman");
        Engine.Tick();
        Assert.Equal("Crush 10 pikemen (10/10)", HUD.oBannerText.text);
        Assert.True(HUD.oBannerDone.activeSelf && !HUD.oProgress.gameObject.activeSelf);

        Switch(2);
        Game.RecordKill("goblin");
        Game.RegisterCompoundEnemy(7);
        Game.RegisterCompoundEnemy(7);
        Game.RecordCompoundKill("troll", 7);
        Game.RecordCompoundKill("troll", 7);
        Game.RecordCompoundKill("troll", 8);
        Engine.Tick();
        Assert.Equal(2, Progress.progress);
        Assert.Equal(2, Game.GetTotalKills());
        Assert.False(HUD.oBanner.activeSelf);
    }

    // Collect progress restarts each run only for single-run missions, which raise no banner on a
    // pickup; fever and play count only their own missions; travel counts whole units of x.
    [Fact]
    public void CollectFeverPlayAndTravelCountOnlyTheirOwnMissions()
    {
        Play(3);
        Wait(1f);
        foreach (bool singleRun in new[] { true, false })
        {
            MissionManager.GetInstance().GetMissionInfo(3).SingleRun = singleRun;
            HUD.Reset();
            Game.AddCurrency(5);
            Engine.Tick();
            Assert.Equal(5, Progress.progress);
            Assert.Equal(Save.Currency + 5, Game.GetCurrency());
            Assert.Equal(!singleRun, HUD.oBanner.activeSelf);
            UI.MoveForward("restart");
            Wait(1f);
            Assert.Equal(singleRun ? 0 : 5, Progress.progress);
        }

        Switch(4);
        Game.RecordPlay();
        for (int i = 0; i < 3; i++) Game.RecordFever();
        Engine.Tick();
        Assert.True(Progress.done && HUD.oBannerDone.activeSelf);

        // Each play shows the banner at once, without a progress bar; the fifth shows it done.
        Switch(5);
        Game.RecordFever();
        for (int i = 0; i < 4; i++) Game.RecordPlay();
        Assert.Equal(4, Progress.progress);
        Assert.True(HUD.oBanner.activeSelf && !HUD.oBannerDone.activeSelf && !HUD.oProgress.gameObject.activeSelf);
        Game.RecordPlay();
        Assert.True(HUD.oBannerDone.activeSelf && !HUD.oProgress.gameObject.activeSelf);

        Switch(6);
        Roll(57.9f);
        Engine.Tick();
        Assert.Equal(57, Progress.progress);
        Roll(60.2f);
        Engine.Tick();
        Assert.Equal(60, Progress.progress);
        Roll(1000.5f);
        Engine.Tick();
        Assert.True(Progress.done && HUD.oBannerDone.activeSelf);
    }
}
