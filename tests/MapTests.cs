/*
 * Drives the mission select map through the example's scene. Screen and Map look up the live
 * screen and its WorldMap on each use, so they always point at whatever map is current. OpenMap
 * starts fresh, goes to the main menu, sets the tutorial step before the map opens, then clicks
 * Next until no dialogue is left. The tests cover the map's entry timing and input lock, the
 * mission box, unlocking regions with currency, leaving for a level or the store, and the
 * tutorial's locks.
 */
using System.IO;
using UnityEngine;
using Xunit;
using State = UIController.State;
using static TestEnv;

// The mission select map as a user drives it through the example's scene.
public class MapTests
{
    static ScreenMissionSelect Screen => Object.FindObjectOfType<ScreenMissionSelect>();
    static WorldMap Map => Screen.ScrollView.GetComponentInChildren<WorldMap>();

    // Opens the map at that tutorial step (5 = done) and reads any dialogue through.
    static void OpenMap(int tutorialStep)
    {
        TestEnv.Fresh();
        ToMainMenu();
        Save.TutorialStep = tutorialStep;
        Click("Missions");
        Wait(2f);
        // Next is clicked once per frame until the button is gone, so any number of dialogue lines
        // is read through.
        for (; GameObject.Find("Next") != null; Engine.Tick()) Click("Next");
    }

    [Fact]
    public void MapOpensOnTheLastRegionFadesInLetsRegionsAppearThenPlaysTheDialogueAndPointer()
    {
        TestEnv.Fresh();
        ToMainMenu();
        // Setting the last region played before the map opens makes the map centre on that region.
        Save.LastRegionPlayed = Regions.Id.DWARFS;
        Click("Missions");
        while (UI.currentState != State.InMap) Engine.Tick();
        // Two more ticks after reaching InMap give the map time to pick that region and scroll to
        // it.
        Engine.Tick();
        Engine.Tick();
        Assert.Equal("DWARFS", Map.lastPlayed.name);
        Assert.Equal(Screen.ScrollView.transform.position, Map.lastPlayed.transform.position);

        int frames = 0;
        // Frames are counted until the map reports it is done, checking on each frame that no
        // dialogue has opened and that input stays off.
        for (; !Map.IsDone(); frames++)
        {
            Assert.Null(GameObject.Find("Dialogues(Clone)"));
            Assert.False(InputManager.InputsEnabled());
            Engine.Tick();
        }
        Assert.InRange(frames, 25, 40);  // 0.5 s fade in, then 0.5 s for the regions to appear
        Engine.Tick();
        Assert.NotNull(GameObject.Find("Dialogues(Clone)"));
        Assert.True(InputManager.InputsEnabled());
        Vector3 hand = GameObject.Find("Tutorial Hand").transform.position;
        Vector3 empire = GameObject.Find("EMPIRE").transform.position;
        // The pointer hand sits at a fixed offset from the region. The positions are compared to
        // three decimal places.
        Assert.Equal(empire.x + 62f, hand.x, 3);
        Assert.Equal(empire.y + 20f, hand.y, 3);
    }

    [Fact]
    public void SelectingARegionOpensTheMissionBoxAndATapOutsideOrBackClosesIt()
    {
        OpenMap(5);
        ScreenMissionSelect screen = Screen;
        Click("EMPIRE");
        // Opening the box enables the screen's collider, which is what catches a tap outside the
        // box.
        Assert.True(screen.GetComponent<BoxCollider>().enabled);
        // The title stays fully transparent while the box grows to a height of 568, then fades in
        // within a tenth of a second.
        for (; screen.oMissionBox.height < 568; Engine.Tick()) Assert.Equal(0f, screen.oMissionTitle.alpha);
        Wait(0.1f);
        Assert.Equal(1f, screen.oMissionTitle.alpha);

        // The box shows the region's starter warlord, checked by its portrait texture name and its
        // decoded color.
        Warlords.WarlordInfo info = MapManager.GetInstance().GetWarlordInfo(MapManager.GetInstance().GetStarterWarlord(Regions.Id.EMPIRE));
        Assert.Equal("EMPIRE", screen.oMissionTitle.text);
        Assert.EndsWith(info.Portrait, screen.oMissionPortrait.mainTexture.name);
        Assert.Equal(Utils.DecodeColor(info.Color), screen.oMissionBack.color);
        Assert.Equal("Roll 100 yards in one run (0/100)", screen.oMissionText.text);

        // A press on the screen itself counts as a tap outside the box: it closes the box and
        // disables the collider.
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
        // Adding the difference sets the balance to exactly 20.
        Save.AddCurrency(20 - Save.Currency);
        // Only regions next to an owned region show an unlock button.
        Assert.Null(GameObject.Find("Unlock DWARFS"));
        Click("Unlock VAMPIRE_COUNTS");
        Engine.Tick();
        Assert.Equal("Unlock Vampire Counts for 13 warpstone?", GameObject.Find("GenPop(Clone)").GetComponent<GenPop>().oMessage.text);
        Click("Yes");
        Engine.Tick();

        string starter = MapManager.GetInstance().GetStarterWarlord(Regions.Id.VAMPIRE_COUNTS);
        // 20 minus the cost of 13 leaves 7. The new region gets its starter warlord and three
        // missions remaining, and the save file on disk names that warlord.
        Assert.Equal(7, Save.Currency);
        Assert.Equal(starter, Save.GetRegionWarlord(Regions.Id.VAMPIRE_COUNTS));
        Assert.Equal(3, Save.GetMissionProgressForRegion(Regions.Id.VAMPIRE_COUNTS).remaining);
        Assert.Contains(starter, File.ReadAllText(Utils.dataPath + "GameState"));
        Assert.Null(GameObject.Find("Unlock VAMPIRE_COUNTS"));
        // The new region's neighbours now show unlock buttons, both priced at 15.
        Assert.Equal("15", GameObject.Find("Unlock DWARFS").GetComponent<UILabel>().text);
        Assert.Equal("15", GameObject.Find("Unlock BRETONNIA").GetComponent<UILabel>().text);
        Assert.Null(GameObject.Find("Unlock ORCS"));

        Click("Unlock DWARFS");
        Engine.Tick();
        // With 7 held against a price of 15, the popup reports 8 short. Its button leaves both the
        // region and the currency unchanged.
        Assert.Equal("You need 8 more warpstone.", GameObject.Find("GenPop(Clone)").GetComponent<GenPop>().oMessage.text);
        Click("Yes");
        Engine.Tick();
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
        // Play records the region as the last one played and starts loading its level scene.
        Assert.Equal(State.InStartGameScene, UI.currentState);
        Assert.Equal("LevelForest", GameLogic.GetInstance().GetLevelScene());
        Assert.Equal(Regions.Id.EMPIRE, Save.LastRegionPlayed);
    }

    // Regions ignore clicks while the map comes in; the buying step locks the tutorial's region,
    // points at the one to buy and tops the currency up to its price.
    [Fact]
    public void RegionsIgnoreClicksUntilTheMapIsInAndWhileTheTutorialLocksThem()
    {
        TestEnv.Fresh();
        ToMainMenu();
        Click("Missions");
        while (UI.currentState != State.InMap) Engine.Tick();
        Engine.Tick();
        // A click one tick after reaching InMap lands while the map is still coming in, so no box
        // opens even two seconds later.
        Click("EMPIRE");
        Wait(2f);
        Assert.False(Screen.oMissionBox.gameObject.activeSelf);

        OpenMap(1);
        // Tutorial step 1 tops the currency up to 13, the price of the region to buy.
        Assert.Equal(13, Save.Currency);
        Click("EMPIRE");
        Click("VAMPIRE_COUNTS");
        Wait(1f);
        Assert.False(Screen.oMissionBox.gameObject.activeSelf);
        Vector3 extension = GameObject.Find("VAMPIRE_COUNTS").transform.position;
        // The hand points 50 units to the right of the region to buy.
        Assert.Equal(extension.x + 50f, GameObject.Find("Tutorial Hand").transform.position.x, 3);
    }
}
