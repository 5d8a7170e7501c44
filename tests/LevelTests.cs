using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using State = UIController.State;

// Playing a level through the example's scene: the map's first region, the HUD, pause and results.
public class LevelTests
{
    static UIController UI { get { return UIController.GetInstance(); } }
    static GameLogic Game { get { return GameLogic.GetInstance(); } }
    static Player Wheel { get { return Player.GetInstance(); } }
    static GameState.MissionProgress Progress { get { return GameState.GetInstance().GetMissionProgressForRegion(Regions.Id.EMPIRE); } }

    static void Wait(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 30f) Engine.Tick(1f / 30f);
    }

    static void Click(string name)
    {
        GameObject.Find(name).SendMessage("OnClick");
        Engine.Tick();
    }

    // Boots to the map, gives the first region that mission and plays it until the intro starts.
    static void Play(int mission)
    {
        TestEnv.Fresh();
        MainScene.Build();
        Wait(5f);
        Engine.Press("Submit");
        Wait(1.5f);
        Click("Missions");
        Wait(2f);
        GameState.GetInstance().SetMissionForRegion(Regions.Id.EMPIRE, mission, 0);
        Click("EMPIRE");
        Click("Play");
        for (int i = 0; i < 300 && Game.currentState != GameLogic.State.WaitingForGo; i++) Engine.Tick();
    }

    // Stops the wheel at x, for the travel counts and the distance scores.
    static void Roll(float x)
    {
        Wheel.allowInput = false;
        Wheel.transform.position = new Vector3(x, 20f, 0f);
        Engine.Tick();
    }

    static ScreenResults Results()
    {
        UI.MoveForward("results");
        Wait(8f);
        return GameObject.Find("Results(Clone)").GetComponent<ScreenResults>();
    }

    [Fact]
    public void ChoosingARegionPlaysItsLevelWithTheMissionBannerAndRestartBeginsAgain()
    {
        Play(1);
        Assert.Equal("LevelForest", SceneManager.GetActiveScene().name);
        Assert.True(UI.HUD.gameObject.activeInHierarchy);
        Assert.Equal(new Vector3(0f, 20f, 0f), Wheel.transform.position);
        Assert.Equal(CameraController.State.SEQUENCE, Game.GameCamera.state);
        Assert.False(UI.HUD.oBanner.activeSelf);

        Wait(1f);
        Assert.Equal(State.InGame, UI.currentState);
        Assert.Equal(GameLogic.State.Active, Game.currentState);
        Assert.Equal("Crush 10 pikemen (0/10)", UI.HUD.oBannerText.text);
        Assert.True(UI.HUD.oProgress.gameObject.activeSelf && !UI.HUD.oBannerDone.activeSelf);

        for (int i = 0; i < 10; i++) Game.RecordKill("pikeman");
        Engine.Tick();
        Assert.Equal("Crush 10 pikemen (10/10)", UI.HUD.oBannerText.text);
        Assert.True(UI.HUD.oBannerDone.activeSelf && !UI.HUD.oProgress.gameObject.activeSelf);

        // The level's ribbon: restart lays one copy of each block after the other.
        GameObject templates = new GameObject("Templates");
        templates.SetActive(false);
        RibbonGenerator ribbon = new GameObject("Ribbon").AddComponent<RibbonGenerator>();
        ribbon.oBlocks = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            ribbon.oBlocks[i] = new GameObject("Block" + i);
            ribbon.oBlocks[i].transform.parent = templates.transform;
            ribbon.oBlocks[i].AddComponent<Block>().Width = 30f - 10f * i;
        }

        UI.MoveForward("restart");
        Assert.Equal(new Vector3(0f, 20f, 0f), Wheel.transform.position);
        Wait(1f);
        // A second restart removes the first blocks before laying new ones.
        UI.MoveForward("restart");
        Wait(1f);
        Assert.Equal(GameLogic.State.Active, Game.currentState);
        Block[] blocks = ribbon.GetComponentsInChildren<Block>();
        Assert.Equal(new[] { 0f, 30f }, System.Array.ConvertAll(blocks, b => b.transform.localPosition.x));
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

        Click("Sound");
        Click("Music");
        Assert.Equal(0f, SoundManager.GetSfxVolume());
        Assert.Equal(0f, SoundManager.GetMusicVolume());
        Assert.True(GameObject.Find("Sound").GetComponentInChildren<Checkmark>().oCross.activeSelf);
        Click("Sound");
        Assert.Equal(1f, SoundManager.GetSfxVolume());

        Click("Resume");
        Wait(0.5f);
        Assert.Equal(State.InGame, UI.currentState);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ambient.isPlaying);

        Wheel.transform.position = new Vector3(500f, 20f, 0f);
        Click("PauseButton");
        Wait(0.5f);
        Click("Restart");
        Wait(2f);
        Assert.Equal(State.InGame, UI.currentState);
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
        GameState.GetInstance().TutorialStep = 5;
        Game.RecordKill("pikeman");
        Game.RecordKill("goblin");
        Game.AddCurrency(7);
        Roll(123.9f);

        UI.MoveForward("results");
        Wait(2.8f);
        Assert.Equal(State.InCooldown, UI.currentState);
        Wait(0.4f);
        Assert.Equal(State.InResults, UI.currentState);
        Assert.Equal(1, GameState.GetInstance().GetNumKills("goblin"));
        Assert.False(UI.HUD.gameObject.activeSelf);

        Wait(5f);
        ScreenResults r = GameObject.Find("Results(Clone)").GetComponent<ScreenResults>();
        Assert.Equal(Utils.FormatDistance(123, true, true), r.oDistanceCount.text);
        Assert.Equal("x " + Utils.FormatLargeInteger(GameState.GetInstance().Currency + 7), r.oWarpstoneCount.text);
        Assert.Equal("x 2", r.oKillCount.text);
        Assert.True(r.oDistanceHigh.gameObject.activeSelf && r.oWarpstoneHigh.gameObject.activeSelf && r.oKillHigh.gameObject.activeSelf);
        Assert.All(r.oRanks, line => Assert.True(line.gameObject.activeSelf));
        Assert.Equal(GameState.GetInstance().PlayerName, r.oNames[0].text);
        Assert.Equal("-", r.oNames[1].text);
        Assert.False(r.oSeparator.enabled);

        Click("Worldwide");
        Assert.Equal("Sign in to Google Play to see the online leaderboards.", r.oNoLeaderboard.text);
        Assert.True(r.oNoLeaderboard.enabled && !r.oLeaderboard.activeSelf);

        Click("Restart");
        Wait(2f);
        Assert.Equal(State.InGame, UI.currentState);
        Assert.Equal(GameLogic.State.Active, Game.currentState);

        Results();
        Click("Quit");
        Wait(3f);
        Assert.Equal(State.InMap, UI.currentState);
    }

    [Fact]
    public void KillsCountTheNamedTargetOrAnyForStarAndCompoundEnemiesOncePerId()
    {
        Play(1);
        Wait(1f);
        UI.HUD.Reset();
        Game.RecordKill("goblin");
        Engine.Tick();
        Assert.Equal(0, Progress.progress);
        Assert.False(UI.HUD.oBanner.activeSelf);
        Game.RecordKill("pikeman");
        Engine.Tick();
        Assert.Equal(1, Progress.progress);
        Assert.True(UI.HUD.oBanner.activeSelf);

        // "*" counts every enemy but raises no banner until done.
        Play(2);
        Wait(1f);
        UI.HUD.Reset();
        Game.RecordKill("goblin");
        Game.RegisterCompoundEnemy(7);
        Game.RegisterCompoundEnemy(7);
        Game.RecordCompoundKill("troll", 7);
        Game.RecordCompoundKill("troll", 7);
        Game.RecordCompoundKill("troll", 8);
        Engine.Tick();
        Assert.Equal(2, Progress.progress);
        Assert.Equal(2, Game.GetTotalKills());
        Assert.False(UI.HUD.oBanner.activeSelf);
    }

    [Fact]
    public void CollectProgressRestartsEachRunOnlyForSingleRunMissions()
    {
        foreach (bool singleRun in new[] { true, false })
        {
            Play(3);
            Wait(1f);
            MissionManager.GetInstance().GetMissionInfo(3).SingleRun = singleRun;
            UI.HUD.Reset();
            Game.AddCurrency(5);
            Engine.Tick();
            Assert.Equal(5, Progress.progress);
            Assert.Equal(GameState.GetInstance().Currency + 5, Game.GetCurrency());
            // Single-run collecting raises no banner on a pickup.
            Assert.Equal(!singleRun, UI.HUD.oBanner.activeSelf);

            UI.MoveForward("restart");
            Wait(1f);
            Assert.Equal(singleRun ? 0 : 5, Progress.progress);
        }
    }

    [Fact]
    public void FeverAndPlayCountOnlyTheirOwnMissionsAndPlayShowsTheBannerAtOnce()
    {
        Play(4);
        Wait(1f);
        Game.RecordPlay();
        Game.RecordFever();
        Game.RecordFever();
        Game.RecordFever();
        Engine.Tick();
        Assert.True(Progress.done);
        Assert.True(UI.HUD.oBannerDone.activeSelf);

        Play(5);
        Wait(1f);
        UI.HUD.Reset();
        Game.RecordFever();
        Game.RecordPlay();
        Assert.Equal("Play 5 runs (1/5)", UI.HUD.oBannerText.text);
        Assert.False(UI.HUD.oProgress.gameObject.activeSelf);
    }

    [Fact]
    public void TravelCountsWholeUnitsOfXUntilDone()
    {
        Play(6);
        Wait(1f);
        Roll(57.9f);
        Engine.Tick();
        Assert.Equal(57, Progress.progress);
        Roll(60.2f);
        Engine.Tick();
        Assert.Equal(60, Progress.progress);
        Roll(1000.5f);
        Engine.Tick();
        Assert.True(Progress.done);
        Assert.True(UI.HUD.oBannerDone.activeSelf);
    }

    [Fact]
    public void PlayerBelowTheLocalTopFiveTakesTheLastLineBehindASeparator()
    {
        foreach (int better in new[] { 3, 6 })
        {
            Play(1);
            Wait(1f);
            GameState.GetInstance().PlayerName = "Rival";
            for (int i = 0; i < better; i++) AchievementsAndLeaderboards.RecordLocalLeaderboard("distance", 1000 + i);
            GameState.GetInstance().PlayerName = "Hero";
            Roll(50f);
            ScreenResults r = Results();
            int row = better == 3 ? 3 : 5;
            Assert.Equal("Hero", r.oNames[row].text);
            Assert.Equal("Rival", r.oNames[row - 1].text);
            Assert.Equal(better == 3 ? "4" : "-", r.oRanks[row].text);
            Assert.NotEqual(r.oRanks[0].color, r.oRanks[row].color);
            Assert.Equal(better == 6, r.oSeparator.enabled);
        }
    }
}
