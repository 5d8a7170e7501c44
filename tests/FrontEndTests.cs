using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using State = UIController.State;

// The front end as a user drives it: the scene of the example, frames, clicks and button presses.
public class FrontEndTests
{
    static UIController UI { get { return UIController.GetInstance(); } }

    static void Wait(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 30f) Engine.Tick(1f / 30f);
    }

    static void Click(string name)
    {
        GameObject.Find(name).SendMessage("OnClick");
    }

    // Clicks, then waits for the fades (out 0.5 s, in 0.5 s) and the map to settle.
    static void Go(string name)
    {
        Click(name);
        Wait(2f);
    }

    static void Boot()
    {
        MainScene.Build();
        Wait(5f);
    }

    static void ToOptions()
    {
        TestEnv.Fresh();
        Boot();
        Engine.Press("Submit");
        Wait(1.2f);
        Go("Options");
    }

    static string Popup(string label)
    {
        return GameObject.Find("GenPop(Clone)").GetComponent<GenPop>().oTitle.text + "/" + GameObject.Find(label).GetComponentInChildren<UILabel>().text;
    }

    [Fact]
    public void BootWithEmptyS3GoesThroughTheStartStatesToTheTitle()
    {
        TestEnv.Fresh();
        StringWriter log = new StringWriter();
        TextWriter stdout = System.Console.Out;
        System.Console.SetOut(log);
        try
        {
            Boot();
        }
        finally
        {
            System.Console.SetOut(stdout);
        }

        List<string> states = new List<string>();
        foreach (string line in log.ToString().Split('\n'))
        {
            if (line.StartsWith("[Log] UI Root state ")) states.Add(line.Substring(20).Trim());
        }
        Assert.Equal(new[] { "InBoot", "InDownloadConfig", "InDownloadVersions", "InDownloadAssets", "InStartManagers",
            "InProcessManagers", "InFinalizeManagers", "InTitle" }, states);
        Assert.NotNull(GameObject.Find("Title(Clone)"));
        List<double> days = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.ConvertAll(p => p.Delay.TotalDays);
        Assert.Equal(new double[] { 2, 5, 9 }, days);
        Assert.True(Tenjin.getInstance("YOUR_TENJIN_API_KEY").connects > 0);
        Assert.NotNull(OneSignal.initialized);
    }

    static void BootWithSettings(string settings)
    {
        TestEnv.Fresh();
        string bucket = Path.Combine(System.Environment.GetEnvironmentVariable("S3_ROOT"), "doomwheel");
        Directory.CreateDirectory(bucket);
        File.WriteAllText(Path.Combine(bucket, "android.txt"), settings);
        Boot();
        Assert.Equal(State.InDownloadConfig, UI.currentState);
    }

    [Fact]
    public void BlacklistPopupOpensTheStoreAndNewVersionPopupLetsTheBootGoOn()
    {
        BootWithSettings("version=1\n");
        Assert.Equal("Update required/OK", Popup("Yes"));
        Assert.Null(GameObject.Find("No"));
        Click("Yes");
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.game", Assert.Single(Engine.OpenedUrls));

        BootWithSettings("+1.1.2\n+1.2.0\n");
        Assert.Equal("New version/Yes", Popup("Yes"));
        Click("Yes");
        Assert.Single(Engine.OpenedUrls);

        BootWithSettings("+1.1.2\n+1.2.0\n");
        Click("No");
        Assert.Equal(State.InDownloadVersions, UI.currentState);
        Assert.Empty(Engine.OpenedUrls);
    }

    [Fact]
    public void TitleAnimatesThenSubmitOpensTheMainMenuAndBackAsksBeforeQuitting()
    {
        TestEnv.Fresh();
        Boot();
        ScreenTitle title = GameObject.Find("Title(Clone)").GetComponent<ScreenTitle>();
        Assert.All(title.oLetters, l => Assert.True(l.gameObject.activeInHierarchy && l.alpha == 1f));
        Assert.All(title.oLightnings, l => Assert.True(l.gameObject.activeSelf));

        Engine.Press("Cancel");
        Engine.Tick();
        Assert.Equal("Exit game/No", Popup("No"));
        Click("No");
        Wait(1f);
        Assert.Equal(State.InTitle, UI.currentState);
        Assert.False(Engine.QuitRequested);

        Engine.Press("Submit");
        Wait(1.2f);
        Assert.Equal(State.InMainMenu, UI.currentState);

        Click("Back");
        Wait(1.2f);
        Engine.Press("Cancel");
        Engine.Tick();
        Click("Yes");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void EachMainMenuButtonReachesItsStateAndBackReturns()
    {
        TestEnv.Fresh();
        Boot();
        Engine.Press("Submit");
        Wait(1.2f);
        string[] buttons = { "Options", "Missions", "Workshop", "Collection", "Store" };
        State[] states = { State.InOptions, State.InMap, State.InWorkshop, State.InThingsMenu, State.InStore };
        for (int i = 0; i < buttons.Length; i++)
        {
            Go(buttons[i]);
            Assert.Equal(states[i], UI.currentState);
            Go("Back");
            Assert.Equal(State.InMainMenu, UI.currentState);
        }
    }

    [Fact]
    public void SoundAndMusicStayOffAfterARestartAndLanguageCreditsAndHelpComeBack()
    {
        ToOptions();
        Click("Sound");
        Click("Music");
        ScreenOptions options = GameObject.Find("Options(Clone)").GetComponent<ScreenOptions>();
        Assert.True(options.oAudioCheckmark.oCross.activeSelf);
        Assert.True(options.oMusicCheckmark.oCross.activeSelf);

        Go("Language");
        Assert.Equal(State.InLanguage, UI.currentState);
        Go("French");
        Assert.Equal(State.InOptions, UI.currentState);
        Click("Reset");
        Assert.Equal("Réinitialiser/Oui", Popup("Yes"));
        Click("No");
        Go("Credits");
        Assert.Equal(State.InCredits, UI.currentState);
        Go("Back");
        UI.MoveForward("help");
        Wait(1.2f);
        Assert.Equal(State.InHelp, UI.currentState);
        Go("Back");
        Assert.Equal(State.InOptions, UI.currentState);

        Engine.Reset();
        Boot();
        Assert.Equal("French", Localization.language);
        Engine.Press("Submit");
        Wait(1.2f);
        Go("Options");
        options = GameObject.Find("Options(Clone)").GetComponent<ScreenOptions>();
        Assert.True(options.oAudioCheckmark.oCross.activeSelf);
        Assert.True(options.oMusicCheckmark.oCross.activeSelf);
        Assert.Equal(0f, SoundManager.GetMusicVolume());
    }

    [Fact]
    public void PlayerNameResetRestorePurchasesAndAchievementsFromOptions()
    {
        ToOptions();
        GameState game = GameState.GetInstance();
        Click("PlayerName");
        Engine.Type("Grom");
        Engine.Tick();
        Assert.Equal("Grom", game.PlayerName);
        Click("PlayerName");
        Engine.Type("  ");
        Engine.Tick();
        Assert.Equal(game.DefaultPlayerName, game.PlayerName);

        Click("Sound");
        game.AddCurrency(50);
        game.TutorialStep = 4;
        Click("Reset");
        Click("No");
        Assert.Equal(50, game.Currency);
        Click("Reset");
        Click("Yes");
        Engine.Tick();
        Assert.Equal("Reset game/OK", Popup("Yes"));
        Assert.Equal(0, game.Currency);
        Assert.False(TutorialManager.GetInstance().IsTutorialDone());
        Assert.Equal(0f, SoundManager.GetSfxVolume());
        Assert.Equal("English", PlayerPrefs.GetString("Language", null));
        Click("Yes");
        Engine.Tick();

        Click("RestorePurchases");
        Click("Yes");
        Assert.NotNull(GameObject.Find("MTX(Clone)"));
        Engine.Tick();
        Assert.Null(GameObject.Find("MTX(Clone)"));
        Assert.False(game.HasUnprocessedDLC("DLC_SANDKINGS"));

        Click("GameServices");
        Engine.Tick();
        Assert.False(AchievementsAndLeaderboards.SignedInToGameServices());
    }

    [Fact]
    public void AWarlordsStoryLinesShowInOrderAndTheStoryAdvancesByOne()
    {
        TestEnv.Fresh();
        Boot();
        Engine.Press("Submit");
        Wait(1.2f);
        Go("Missions");
        UILabel text = GameObject.Find("Dialogues(Clone)").GetComponent<ScreenDialogues>().oText;
        Assert.Equal("Welcome, wheel-pilot. Roll out and crush the humans.", text.text);
        Click("Next");
        Assert.Equal("Tap a region you own, then play.", text.text);
        Assert.Equal(0, GameState.GetInstance().GetStoryProgress("rat_lord"));
        Click("Next");
        Engine.Tick();
        Assert.Null(GameObject.Find("Dialogues(Clone)"));
        Assert.Equal(1, GameState.GetInstance().GetStoryProgress("rat_lord"));
    }

    class Probe : FiniteStateMachine<Probe.S>
    {
        public enum S { A, B, C }
        public List<string> Calls = new List<string>();
        public void Set(S s) { currentState = s; }
        void A_Start() { Calls.Add("A_Start"); }
        void A_Update() { Calls.Add("A_Update"); currentState = S.B; }
        void A_End() { Calls.Add("A_End"); }
        IEnumerator B_Start() { Calls.Add("B_Start"); yield return null; Calls.Add("B_Start later"); }
        void B_End() { Calls.Add("B_End"); }
        void C_Start() { Calls.Add("C_Start " + lastState); }
    }

    [Fact]
    public void StateChangesEndTheOldStateThenStartTheNewOneAsACoroutineWhenItYields()
    {
        TestEnv.Fresh();
        Probe fsm = new GameObject("Probe").AddComponent<Probe>();
        fsm.Set(Probe.S.A);
        Engine.Tick();
        Engine.Tick();
        fsm.Set(Probe.S.C);
        Assert.Equal(new[] { "A_Start", "A_Update", "A_End", "B_Start", "B_Start later", "B_End", "C_Start B" }, fsm.Calls);
    }

    [Fact]
    public void ButtonsDoNothingFromATransitionsStartUntilTheNextScreenIsIn()
    {
        TestEnv.Fresh();
        Boot();
        Engine.Press("Submit");
        Wait(0.6f);
        Assert.Equal(State.InMainMenu, UI.currentState);
        Click("Options");
        Wait(1.2f);
        Assert.Equal(State.InMainMenu, UI.currentState);
        Click("Options");
        Click("Missions");
        Wait(1.2f);
        Assert.Equal(State.InOptions, UI.currentState);
    }
}
