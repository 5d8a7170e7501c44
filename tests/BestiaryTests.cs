using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestEnv;
using State = UIController.State;

// The bestiary menu, its list of things and the store, driven through the example's scene.
public class BestiaryTests
{
    // Clicks, then waits for the fades out and in.
    static void Go(string name)
    {
        Click(name);
        Wait(2f);
    }

    /// <summary>
    /// Looked up by its clone name on every access, so it always returns the screen currently open
    /// rather than one destroyed by leaving it.
    /// </summary>
    static ScreenThings Things => GameObject.Find("Things(Clone)").GetComponent<ScreenThings>();

    /// <summary>
    /// The three labels joined with '|', e.g. "Rat Grunt|( Clan rat )|1 kill", so a single
    /// assertion checks name, subtitle and kill count together.
    /// </summary>
    static string Shown() => Things.oThingName.text + "|" + Things.oActualName.text + "|" + Things.oNumKilled.text;

    /// <summary>
    /// The first Transform returned is the display base's own, so Skip(1) leaves only the spawned
    /// models and their children, e.g. ratbrute(Clone) followed by its club and shield.
    /// </summary>
    static string[] Models() => Things.oDisplayBase.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name).ToArray();

    [Fact]
    public void MenuHidesFiveCategoriesPointsToSkavenWhenDueAndOpensTheChosenOne()
    {
        TestEnv.Fresh();
        ToMainMenu();
        // The step is written straight into the save so that the menu opens at the point where the
        // tutorial hand should point at Skaven.
        Save.TutorialStep = 3;
        Go("Collection");

        Assert.Equal(State.InThingsMenu, UI.currentState);
        Assert.All(new[] { "Human", "Elf", "Chaos", "Big", "Scaly" }, b => Assert.Null(GameObject.Find(b)));
        Assert.All(new[] { "Skaven", "Dwarf", "Green", "Dead" }, b => Assert.NotNull(GameObject.Find(b)));
        Vector3 hand = GameObject.Find("Tutorial Hand").transform.position;
        Vector3 skaven = GameObject.Find("Skaven").transform.position;
        // The hand is expected 200 units to the right of the Skaven button at the same height,
        // compared to three decimal places.
        Assert.Equal(skaven.x + 200f, hand.x, 3);
        Assert.Equal(skaven.y, hand.y, 3);

        Go("Green");
        Assert.Equal(State.InThings, UI.currentState);
        // Opening a category clears the hand; Green holds two things.
        Assert.Equal(2, Things.oTable.GetComponentsInChildren<ThingItem>().Length);
        Assert.Null(GameObject.Find("Tutorial Hand"));
    }

    // The zombie sits in a zip bundle in the download cache and names its two spawner prefabs by
    // inactive stand-ins of its own, which the bundle replaces.
    [Fact]
    public void ListShowsKillsSwapsModelsTurnsByDragAndLoadsBundledThings()
    {
        TestEnv.Fresh();
        // The bundle is written as "things" with no extension. The zombie's OrthoSize of 1.5 is
        // checked later against the ortho camera; the skeleton, with a single spawner, is only
        // used once the saved data moves it into this bundle.
        ContentTests.Zip(Path.Combine(Application.persistentDataPath, "things"),
            "zombie.prefab", "{\"name\": \"zombie\", \"components\": [{\"type\": \"ThingTracker\", \"OrthoSize\": 1.5}, {\"type\": \"ObjectSpawn\", " +
                "\"Spawners\": [{\"oPrefab\": \"/zombie_arm\"}, {\"oPrefab\": \"/zombie_head\"}]}], " +
                "\"children\": [{\"name\": \"zombie_arm\", \"active\": false}, {\"name\": \"zombie_head\", \"active\": false}]}",
            "zombie_arm.prefab", "{\"name\": \"zombie_arm\", \"children\": [{\"name\": \"Bundled arm\"}]}",
            "zombie_head.prefab", "{\"name\": \"zombie_head\", \"children\": [{\"name\": \"Bundled head\"}]}",
            "skeleton.prefab", "{\"name\": \"skeleton\", \"components\": [{\"type\": \"ThingTracker\"}, {\"type\": \"ObjectSpawn\", " +
                "\"Spawners\": [{\"oPrefab\": \"/skeleton_bone\"}]}], \"children\": [{\"name\": \"skeleton_bone\", \"active\": false}]}",
            "skeleton_bone.prefab", "{\"name\": \"skeleton_bone\", \"children\": [{\"name\": \"Bundled bone\"}]}");
        // Listing "things" in _version.txt makes the cache count the bundle as already downloaded.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "_version.txt"), "name: things\n");
        ToMainMenu();
        // One kill for the grunt and three for the brute let the test see both "1 kill" and "3
        // kills".
        Save.RecordKills(new Dictionary<string, int> { { "ratgrunt", 1 }, { "ratbrute", 3 }, { "zombie", 2 } });
        Go("Collection");
        Go("Skaven");

        ThingItem[] items = Things.oTable.GetComponentsInChildren<ThingItem>();
        Assert.Equal(new[] { "Rat Grunt", "Rat Brute" }, items.Select(i => i.oName.text));
        Assert.Equal("Rat Grunt|( Clan rat )|1 kill", Shown());
        Assert.Equal(new[] { "ratgrunt(Clone)" }, Models());

        // "Thing 2" is the second row of the list; one tick lets the selection apply before the
        // labels are read.
        Click("Thing 2");
        Engine.Tick();
        Assert.Equal("Rat Brute|( Armoured rat )|3 kills", Shown());
        // The checkmark moves to the chosen row and leaves the first.
        Assert.Equal(new[] { false, true }, items.Select(i => i.oCheckmark.activeSelf));
        Assert.Equal(new[] { "ratbrute(Clone)", "ratbrute_club(Clone)", "ratbrute_shield(Clone)" }, Models());
        // Skaven things are lit white; the Dead category below switches the colour to black.
        Assert.Equal(Color.white, Shader.GetGlobalColor("_EnvironmentColor"));

        // Touch, tick, move 40 pixels right, tick, release: a horizontal drag that turns the
        // display base.
        Engine.Touch(new Vector2(100, 100));
        Engine.Tick();
        Engine.Touch(new Vector2(140, 100));
        Engine.Tick();
        Engine.Release();
        // The expected 280 is the base's turn after this 40-pixel drag, read in the 0 to 360 range
        // that eulerAngles gives.
        Assert.Equal(280f, Things.oDisplayBase.transform.localEulerAngles.y, 2);

        Go("Back");
        Go("Dead");
        // The first Dead thing has no kills, so all three labels show question marks.
        Assert.Equal("??????|(???)|???", Shown());
        Assert.Equal(Color.black, Shader.GetGlobalColor("_EnvironmentColor"));
        // A thing chosen while a bundled one still loads keeps the display to itself.
        Click("Thing 2");
        Click("Thing 1");
        Wait(0.5f);
        Assert.Equal(new[] { "skeleton(Clone)" }, Models());
        Click("Thing 2");
        Wait(0.5f);
        Assert.Equal("Zombie|( Walking corpse )|2 kills", Shown());
        // The zombie prefab's OrthoSize of 1.5 reaches the ortho camera.
        Assert.Equal(1.5f, Things.oOrthoCamera.orthographicSize);
        Transform zombie = Things.oDisplayBase.transform.Find("zombie(Clone)");
        // Each spawner's model comes from the bundle, as the "Bundled" children show.
        Assert.NotNull(zombie.Find("zombie_arm(Clone)/Bundled arm"));
        Assert.NotNull(zombie.Find("zombie_head(Clone)/Bundled head"));

        // Saved data that lists a bundled thing first, and one with a single spawner.
        global::Things data = global::Things.Load();
        // OrderBy on a bool puts false first, so the zombie (false) leads and the rest keep their
        // order, since OrderBy is stable.
        data.list = data.list.OrderBy(t => t.Id != "zombie").ToArray();
        data.list.First(t => t.Id == "skeleton").Bundle = "things";
        data.list.First(t => t.Id == "skeleton").Prefab = "skeleton";
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Game"));
        // A file under Game in persistentDataPath is read before the built-in data, as DataTests
        // checks for Missions.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Game", "Things"), Newtonsoft.Json.JsonConvert.SerializeObject(data));
        // Leaving and re-entering Dead reloads the list, so the zombie is now first and shown on
        // entry, and Thing 2 is the skeleton.
        Go("Back");
        Go("Dead");
        Assert.Equal("Zombie|( Walking corpse )|2 kills", Shown());
        Click("Thing 2");
        Wait(0.5f);
        // The skeleton, now loaded from the bundle, gets its single spawner's bundled bone.
        Assert.NotNull(Things.oDisplayBase.transform.Find("skeleton(Clone)/skeleton_bone(Clone)/Bundled bone"));
    }

    [Fact]
    public void StoreListsProductsNotOwnedInTheirRowTypes()
    {
        TestEnv.Fresh();
        ToMainMenu();
        Go("Store");

        GameObject store = GameObject.Find("Store(Clone)");
        // Exactly one product row before anything is owned; its promo is hidden.
        StoreItem army = Assert.Single(store.GetComponentsInChildren<StoreItem>());
        Assert.Equal("Sand Kings pack|1|New", army.oName.text + "|" + army.oWarlords.text + "|" + army.oBadge.text);
        Assert.False(army.oPromo.gameObject.activeSelf);
        StoreCurrencyItem[] packs = store.GetComponentsInChildren<StoreCurrencyItem>();
        Assert.Equal(new[] { "500", "2000" }, packs.Select(p => p.oQuantity.text));
        // Only the 2000 pack shows the shards icon.
        Assert.Equal(new[] { false, true }, packs.Select(p => p.oShards.gameObject.activeSelf));

        // Once the DLC is owned, reopening the store leaves no row for it.
        Save.AddDLC("DLC_SANDKINGS");
        Go("Back");
        Go("Store");
        Assert.Empty(GameObject.Find("Store(Clone)").GetComponentsInChildren<StoreItem>());
    }

    // A tap buys its row's product: the billing stand-in refuses until the test makes it pay.
    [Fact]
    public void ATappedProductIsRefusedUnpaidAndGrantedAndSavedWhenPaid()
    {
        TestEnv.Fresh();
        ToMainMenu();
        Go("Store");
        Click("DLC_SANDKINGS");
        Assert.Equal("Purchase failed", GameObject.Find("GenPop(Clone)").GetComponent<GenPop>().oTitle.text);
        // Closing the popup grants nothing: no DLC and currency still 0.
        Click("Yes");
        Engine.Tick();
        Assert.False(Save.HasDLC("DLC_SANDKINGS"));
        Assert.Equal(0, Save.Currency);

        Billing.SetPaying(true);
        Click("DLC_SANDKINGS");
        // Paid taps open no popup.
        Click("WARPSTONE_2000");
        Assert.Null(GameObject.Find("GenPop(Clone)"));

        // The restart shows the grants were saved: 2200 against the 0 before both purchases.
        Engine.Reset();
        ToMainMenu();
        Assert.Equal(2200, Save.Currency);
        Go("Store");
        Assert.Null(GameObject.Find("DLC_SANDKINGS"));
        // The owned DLC row is gone, while the currency pack is still offered.
        Assert.NotNull(GameObject.Find("WARPSTONE_2000"));
    }
}
