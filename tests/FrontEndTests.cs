/*
 * Drives the front end end to end through the example's scene. Each test starts from
 * TestEnv.Fresh, then calls Boot or ToMainMenu. It steers the game with Click, Engine.Press,
 * Engine.Type, Engine.Tick and Wait, then checks UI.currentState, the objects it finds and saved
 * values. Screen changes fade, so a check comes only after a set number of seconds, and a shorter
 * wait is used to catch a state partway through. Some tests call Engine.Reset and boot again to
 * see what a restart keeps.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using State = UIController.State;
using static TestEnv;

// The front end as a user drives it through the example's scene: frames, clicks and button presses.
public class FrontEndTests
{
    // Clicks, then waits for the fades out and in.
    static void Go(string name)
    {
        Click(name);
        // Two seconds is the time the tests allow for a whole screen change. Other tests wait less
        // when they want to see a transition still under way.
        Wait(2f);
    }

    // The open popup's title and the label of one of its buttons.
    static string Popup(string button)
    {
        // The result has the form title/label, such as "Exit game/No" below, so a single assertion
        // checks both the popup and which button it offers.
        return GameObject.Find("GenPop(Clone)").GetComponent<GenPop>().oTitle.text + "/" + GameObject.Find(button).GetComponentInChildren<UILabel>().text;
    }

    [Fact]
    public void BootWithEmptyS3GoesThroughTheStartStatesToTheTitle()
    {
        TestEnv.Fresh();
        // Logged runs Boot and returns everything it logged. The UI root's state-change lines are
        // then picked out of that log to trace the start sequence.
        string log = ContentTests.Logged(Boot);

        List<string> states = new List<string>();
        foreach (string line in log.Split('\n'))
        {
            // The prefix "[Log] UI Root state " is 20 characters long, so Substring(20) keeps only
            // the state name, such as "InTitle".
            if (line.StartsWith("[Log] UI Root state ")) states.Add(line.Substring(20).Trim());
        }
        // Exact list equality means every logged state must appear in this order, with none
        // skipped or repeated.
        Assert.Equal(new[] { "InBoot", "InDownloadConfig", "InDownloadVersions", "InDownloadAssets", "InStartManagers",
            "InProcessManagers", "InFinalizeManagers", "InTitle" }, states);
        Assert.NotNull(GameObject.Find("Title(Clone)"));
        // The scheduled notifications are compared by their delay in days, in the order they were
        // scheduled, so the delays must be exactly 2, 5 and 9 days.
        List<double> days = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.ConvertAll(p => p.Delay.TotalDays);
        Assert.Equal(new double[] { 2, 5, 9 }, days);
        // Boot also has to start the analytics client, which must have connected at least once,
        // and initialise the push client.
        Assert.True(Tenjin.getInstance("YOUR_TENJIN_API_KEY").connects > 0);
        Assert.NotNull(OneSignal.initialized);

        // A second copy of a singleton, as a scene holding it loads again, leaves the first in charge.
        foreach (System.Type type in new[] { typeof(BundleManager), typeof(ConfigParser), typeof(GameLogic), typeof(GameState),
            typeof(MapManager), typeof(S3Manager), typeof(UIController), typeof(MainObjectPool), typeof(Player) })
        {
            // Reflection calls each type's static GetInstance. A new component of the same type is
            // then added and a tick is run so its start-up code runs. The instance returned
            // afterwards must be the very same object.
            object first = type.GetMethod("GetInstance").Invoke(null, null);
            new GameObject("Again").AddComponent(type);
            Engine.Tick();
            Assert.Same(first, type.GetMethod("GetInstance").Invoke(null, null));
        }
    }

    /// <summary>
    /// Each row writes a settings file before boot. A version line gives an update popup with only
    /// OK, while a list of newer versions offers Yes and No. A null next state means the store page
    /// is expected to open.
    /// </summary>
    [Theory]
    [InlineData("version=1\n", "Update required/OK", "Yes", null)]
    [InlineData("+1.1.2\n+1.2.0\n", "New version/Yes", "Yes", null)]
    [InlineData("+1.1.2\n+1.2.0\n", "New version/No", "No", State.InDownloadVersions)]
    public void BlacklistOkAndNewVersionYesOpenTheStoreNewVersionNoGoesOn(string settings, string popup, string answer, State? next)
    {
        TestEnv.Fresh();
        string bucket = Path.Combine(System.Environment.GetEnvironmentVariable("S3_ROOT"), "doomwheel");
        Directory.CreateDirectory(bucket);
        // The contents of android.txt in the bucket folder decide which popup boot shows.
        File.WriteAllText(Path.Combine(bucket, "android.txt"), settings);
        Boot();
        Assert.Equal(popup, Popup(answer));
        // The update popup has no No button, while the new-version popup has one.
        Assert.Equal(popup.StartsWith("Update"), null == GameObject.Find("No"));
        Click(answer);
        // Answering No moves on to InDownloadVersions and opens no URL. Any other answer leaves
        // boot at InDownloadConfig and opens exactly the store page.
        Assert.Equal(next ?? State.InDownloadConfig, UI.currentState);
        Assert.Equal(null == next ? "https://play.google.com/store/apps/details?id=com.example.game" : "", string.Join(" ", Engine.OpenedUrls));
    }

    [Fact]
    public void TitleAnimatesThenSubmitOpensTheMainMenuAndBackAsksBeforeQuitting()
    {
        TestEnv.Fresh();
        Boot();
        ScreenTitle title = GameObject.Find("Title(Clone)").GetComponent<ScreenTitle>();
        // By the end of Boot the title animation has finished: every letter is visible at full
        // alpha and every lightning object is active.
        Assert.All(title.oLetters, l => Assert.True(l.gameObject.activeInHierarchy && l.alpha == 1f));
        Assert.All(title.oLightnings, l => Assert.True(l.gameObject.activeSelf));

        Engine.Press("Cancel");
        // One tick is enough for Cancel on the title to open the quit popup.
        Engine.Tick();
        Assert.Equal("Exit game/No", Popup("No"));
        Click("No");
        // Declining closes the popup, keeps the title screen and requests no quit.
        Wait(1f);
        Assert.Equal(State.InTitle, UI.currentState);
        Assert.False(Engine.QuitRequested);

        Engine.Press("Submit");
        Wait(1.2f);
        Assert.Equal(State.InMainMenu, UI.currentState);

        // Back from the main menu returns to the title, where Cancel followed by Yes does request
        // a quit.
        Go("Back");
        Engine.Press("Cancel");
        Engine.Tick();
        Click("Yes");
        Assert.True(Engine.QuitRequested);
    }

    // The example's commands name the player, then the game quits from the title's popup; the
    // last command, a pause that would save too, is never run.
    [Fact]
    public void TheGamesQuitAsTheExampleEndsLeavesTheSavedGameWritten()
    {
        TestEnv.Fresh();
        // Program.Main takes the path of a command file. Each line is one scripted input: a wait
        // in seconds, a key press, a click, typed text, a tick or back.
        string commands = Path.Combine(Application.persistentDataPath, "commands.txt");
        File.WriteAllLines(commands, new[] { "wait 5", "press Submit", "wait 1.5", "click Options", "wait 1.5", "click PlayerName",
            "type Grom", "tick", "back", "wait 1.5", "click Back", "wait 1.5", "press Cancel", "tick", "click Yes", "pause 1" });
        ContentTests.Logged(() => Program.Main(new[] { commands }));
        Assert.True(Engine.QuitRequested);

        // After the reset, the next boot loads the save from disk, so the name typed during the
        // scripted run must have been written there.
        Engine.Reset();
        Boot();
        Assert.Equal("Grom", Save.PlayerName);
    }

    [Fact]
    public void EachMainMenuButtonReachesItsStateAndBackReturns()
    {
        TestEnv.Fresh();
        ToMainMenu();
        string[] buttons = { "Options", "Missions", "Workshop", "Collection", "Store" };
        // The two arrays pair up by index, so Missions leads to InMap and Collection to
        // InThingsMenu.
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
    public void OptionsTogglesLanguageSubscreensNameRestoreAndAchievementsAndWhatARestartKeeps()
    {
        TestEnv.Fresh();
        ToMainMenu();
        Go("Options");
        // Sound and Music are both switched off here. The end of the test checks that both stay
        // off after a restart.
        Click("Sound");
        Click("Music");
        Go("Language");
        Go("French");
        Click("Reset");
        // Choosing French has switched the localization, so the reset popup's title and button
        // read in French.
        Assert.Equal("Réinitialiser/Oui", Popup("Yes"));
        Click("No");
        Go("Credits");
        Assert.Equal(State.InCredits, UI.currentState);
        Go("Back");
        // Help is reached by calling MoveForward with its name rather than by a click.
        UI.MoveForward("help");
        Wait(1.2f);
        Assert.Equal(State.InHelp, UI.currentState);
        Go("Back");
        Assert.Equal(State.InOptions, UI.currentState);

        GameState game = GameState.GetInstance();
        Click("PlayerName");
        Engine.Type("Grom");
        Engine.Tick();
        Assert.Equal("Grom", game.PlayerName);
        Click("PlayerName");
        // A name made only of spaces falls back to the default name.
        Engine.Type("  ");
        Engine.Tick();
        Assert.Equal(game.DefaultPlayerName, game.PlayerName);

        Click("RestorePurchases");
        Click("Yes");
        // Confirming the restore shows the purchase overlay for one tick. Once it closes, no DLC
        // is left unprocessed.
        Assert.NotNull(GameObject.Find("MTX(Clone)"));
        Engine.Tick();
        Assert.Null(GameObject.Find("MTX(Clone)"));
        Assert.False(game.HasUnprocessedDLC("DLC_SANDKINGS"));
        Click("GameServices");
        Engine.Tick();
        // The game services button leaves the player signed out here.
        Assert.False(AchievementsAndLeaderboards.SignedInToGameServices());

        Engine.Reset();
        ToMainMenu();
        // After Engine.Reset and a new boot, the chosen language and both muted checkmarks must
        // still be in place.
        Assert.Equal("French", Localization.language);
        Go("Options");
        ScreenOptions options = GameObject.Find("Options(Clone)").GetComponent<ScreenOptions>();
        Assert.True(options.oAudioCheckmark.oCross.activeSelf && options.oMusicCheckmark.oCross.activeSelf);
    }

    [Fact]
    public void ResetDeclinedChangesNothingConfirmedClearsSaveAndTutorialButKeepsVolumesAndLanguage()
    {
        TestEnv.Fresh();
        ToMainMenu();
        Go("Options");
        Click("Sound");
        GameState game = GameState.GetInstance();
        // Currency and a tutorial step are set so the reset has something to clear.
        game.AddCurrency(50);
        game.TutorialStep = 4;
        Click("Reset");
        Click("No");
        Assert.Equal(50, game.Currency);
        Click("Reset");
        Click("Yes");
        // A tick lets the confirmation popup open. Its OK button is the one named Yes.
        Engine.Tick();
        Assert.Equal("Reset game/OK", Popup("Yes"));
        Assert.Equal(0, game.Currency);
        Assert.False(TutorialManager.GetInstance().IsTutorialDone());
        // Reset clears the progress but keeps the muted sound volume at 0 and the language pref,
        // which holds English in this test.
        Assert.Equal(0f, SoundManager.GetSfxVolume());
        Assert.Equal("English", PlayerPrefs.GetString("Language", null));
    }

    [Fact]
    public void AWarlordsStoryLinesShowInOrderAndTheStoryAdvancesByOne()
    {
        TestEnv.Fresh();
        ToMainMenu();
        Go("Missions");
        UILabel text = GameObject.Find("Dialogues(Clone)").GetComponent<ScreenDialogues>().oText;
        Assert.Equal("Welcome, wheel-pilot. Roll out and crush the humans.", text.text);
        Click("Next");
        Assert.Equal("Tap a region you own, then play.", text.text);
        // Progress stays at 0 while lines remain. Only closing the dialogue after its last line
        // advances the story to 1.
        Assert.Equal(0, GameState.GetInstance().GetStoryProgress("rat_lord"));
        Click("Next");
        Engine.Tick();
        Assert.Null(GameObject.Find("Dialogues(Clone)"));
        Assert.Equal(1, GameState.GetInstance().GetStoryProgress("rat_lord"));
    }

    [Fact]
    public void ButtonsDoNothingFromATransitionsStartUntilTheNextScreenIsIn()
    {
        TestEnv.Fresh();
        Boot();
        Engine.Press("Submit");
        // At 0.6 seconds the state is already InMainMenu but the screen is still coming in, so the
        // following Options click is ignored.
        Wait(0.6f);
        Assert.Equal(State.InMainMenu, UI.currentState);
        Click("Options");
        Wait(1.2f);
        Assert.Equal(State.InMainMenu, UI.currentState);
        // The first click starts the move to Options, and the Missions click during that
        // transition is dropped, leaving InOptions.
        Click("Options");
        Click("Missions");
        Wait(1.2f);
        Assert.Equal(State.InOptions, UI.currentState);
    }
}
