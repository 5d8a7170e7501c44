using System.IO;
using UnityEngine;
using Xunit;
using State = UIController.State;

// The mission select map as a user drives it through the example's scene.
public class MapTests
{
    static UIController UI { get { return UIController.GetInstance(); } }
    static GameState Save { get { return GameState.GetInstance(); } }

    static void Wait(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 30f) Engine.Tick(1f / 30f);
    }

    static void Click(string name)
    {
        GameObject.Find(name).SendMessage("OnClick");
    }

    static ScreenMissionSelect Screen { get { return Object.FindObjectOfType<ScreenMissionSelect>(); } }
    static WorldMap Map { get { return Screen.ScrollView.GetComponentInChildren<WorldMap>(); } }

    // Boots to the main menu; the tutorial at the given step (0 = first region, 5 = done).
    static void ToMainMenu(int tutorialStep)
    {
        TestEnv.Fresh();
        MainScene.Build();
        Wait(5f);
        Engine.Press("Submit");
        Wait(1.2f);
        Save.TutorialStep = tutorialStep;
    }

    // Opens the map and waits for it to settle, reading any dialogue through.
    static void OpenMap(int tutorialStep)
    {
        ToMainMenu(tutorialStep);
        Click("Missions");
        Wait(2f);
        while (GameObject.Find("Next") != null)
        {
            Click("Next");
            Engine.Tick();
        }
    }

    [Fact]
    public void MapOpensOnTheLastRegionFadesInLetsRegionsAppearThenPlaysTheDialogueAndPointer()
    {
        ToMainMenu(0);
        Save.LastRegionPlayed = Regions.Id.DWARFS;
        Click("Missions");
        while (UI.currentState != State.InMap) Engine.Tick();
        Engine.Tick();
        Engine.Tick();
        Assert.True(Map.isStarted);
        Assert.Equal("DWARFS", Map.lastPlayed.name);
        Assert.Equal(Screen.ScrollView.transform.position, Map.lastPlayed.transform.position);

        int frames = 0;
        while (!Map.IsDone())
        {
            Assert.Null(GameObject.Find("Dialogues(Clone)"));
            Assert.False(InputManager.InputsEnabled());
            Engine.Tick(1f / 30f);
            frames++;
        }
        Assert.InRange(frames, 25, 40);  // 0.5 s fade in, then 0.5 s for the regions to appear
        Engine.Tick();
        Assert.NotNull(GameObject.Find("Dialogues(Clone)"));
        Assert.True(InputManager.InputsEnabled());
        GameObject hand = GameObject.Find("Tutorial Hand");
        Vector3 empire = GameObject.Find("EMPIRE").transform.position;
        Assert.Equal(empire.x + 62f, hand.transform.position.x, 3);
        Assert.Equal(empire.y + 20f, hand.transform.position.y, 3);
    }

    [Fact]
    public void SelectingARegionOpensTheMissionBoxAndATapOutsideOrBackClosesIt()
    {
        OpenMap(5);
        ScreenMissionSelect screen = Screen;
        Click("EMPIRE");
        Assert.True(screen.oMissionBox.gameObject.activeSelf);
        Assert.True(screen.GetComponent<BoxCollider>().enabled);
        while (screen.oMissionBox.height < 568)
        {
            Assert.Equal(0f, screen.oMissionTitle.alpha);
            Engine.Tick();
        }
        Engine.Tick();
        Engine.Tick();
        Assert.Equal(1f, screen.oMissionTitle.alpha);

        string warlord = MapManager.GetInstance().GetStarterWarlord(Regions.Id.EMPIRE);
        Warlords.WarlordInfo info = MapManager.GetInstance().GetWarlordInfo(warlord);
        Assert.Equal(Localization.Get("STR_REGION_EMPIRE").ToUpper(), screen.oMissionTitle.text);
        Assert.EndsWith(info.Portrait, screen.oMissionPortrait.mainTexture.name);
        Assert.Equal(Utils.DecodeColor(info.Color), screen.oMissionBack.color);
        Assert.Equal(MissionManager.GetInstance().FormatMissionText(0, Regions.Id.EMPIRE, true), screen.oMissionText.text);

        screen.SendMessage("OnPress");
        Wait(1f);
        Assert.False(screen.oMissionBox.gameObject.activeSelf);
        Assert.False(screen.GetComponent<BoxCollider>().enabled);

        Click("EMPIRE");
        Wait(1f);
        Click("Back");
        Wait(1f);
        Assert.False(screen.oMissionBox.gameObject.activeSelf);
        Assert.Equal(State.InMap, UI.currentState);
    }

    [Fact]
    public void UnlockingAsksTakesTheCostUnlocksSavesAndUpdatesNeighboursAndPrices()
    {
        OpenMap(5);
        Save.AddCurrency(20 - Save.Currency);
        Assert.Null(GameObject.Find("Unlock DWARFS"));
        Click("Unlock VAMPIRE_COUNTS");
        Engine.Tick();
        Assert.Contains("13", GameObject.Find("GenPop(Clone)").GetComponent<GenPop>().oMessage.text);
        Click("Yes");
        Engine.Tick();

        string starter = MapManager.GetInstance().GetStarterWarlord(Regions.Id.VAMPIRE_COUNTS);
        Assert.Equal(7, Save.Currency);
        Assert.Equal(starter, Save.GetRegionWarlord(Regions.Id.VAMPIRE_COUNTS));
        Assert.Equal(3, Save.GetMissionProgressForRegion(Regions.Id.VAMPIRE_COUNTS).remaining);
        Assert.Contains(starter, File.ReadAllText(Utils.dataPath + "GameState"));
        Assert.Null(GameObject.Find("Unlock VAMPIRE_COUNTS"));
        Assert.Equal("15", GameObject.Find("Unlock DWARFS").GetComponent<UILabel>().text);
        Assert.Equal("15", GameObject.Find("Unlock BRETONNIA").GetComponent<UILabel>().text);
        Assert.Null(GameObject.Find("Unlock ORCS"));

        Click("Unlock DWARFS");
        Engine.Tick();
        Assert.Contains("8", GameObject.Find("GenPop(Clone)").GetComponent<GenPop>().oMessage.text);
        Click("Yes");
        Engine.Tick();
        Assert.Null(GameObject.Find("GenPop(Clone)"));
        Assert.Null(Save.GetRegionWarlord(Regions.Id.DWARFS));
        Assert.Equal(7, Save.Currency);
    }

    [Fact]
    public void PlayLoadsTheRegionsLevelAndStoreGoesToTheStoreAndBackToTheMap()
    {
        OpenMap(5);
        Click("Store");
        Wait(2f);
        Assert.Equal(State.InStore, UI.currentState);
        Click("Back");
        Wait(2f);
        Assert.Equal(State.InMap, UI.currentState);

        Click("EMPIRE");
        Wait(0.5f);
        Click("Play");
        Wait(1f);
        Assert.Equal(State.InStartGameScene, UI.currentState);
        Assert.Equal("LevelForest", GameLogic.GetInstance().GetLevelScene());
        Assert.Equal(Regions.Id.EMPIRE, Save.LastRegionPlayed);
    }

    [Fact]
    public void RegionsIgnoreClicksUntilTheMapIsInAndWhileTheTutorialLocksThem()
    {
        ToMainMenu(0);
        Click("Missions");
        while (UI.currentState != State.InMap) Engine.Tick();
        Engine.Tick();
        Click("EMPIRE");
        Wait(2f);
        Assert.False(Screen.oMissionBox.gameObject.activeSelf);
        Click("VAMPIRE_COUNTS");
        Engine.Tick();
        Assert.False(Screen.oMissionBox.gameObject.activeSelf);

        // Buying a region: the tutorial's region is locked, the pointer on the one to buy, and
        // the currency topped up to its price.
        OpenMap(1);
        Assert.Equal(13, Save.Currency);
        Click("EMPIRE");
        Wait(1f);
        Assert.False(Screen.oMissionBox.gameObject.activeSelf);
        Vector3 extension = GameObject.Find("VAMPIRE_COUNTS").transform.position;
        Assert.Equal(extension.x + 50f, GameObject.Find("Tutorial Hand").transform.position.x, 3);
    }
}
