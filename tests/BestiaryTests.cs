using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;
using State = UIController.State;

// The bestiary menu, its list of things and the store, driven through the example's scene.
public class BestiaryTests
{
    static void Wait(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 30f) Engine.Tick(1f / 30f);
    }

    // Clicks, then waits for the fades out and in.
    static void Go(string name)
    {
        GameObject.Find(name).SendMessage("OnClick");
        Wait(2f);
    }

    static void ToMainMenu()
    {
        MainScene.Build();
        Wait(5f);
        Engine.Press("Submit");
        Wait(1.2f);
    }

    static void Zip(string path, params string[] entries)
    {
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            for (int i = 0; i < entries.Length; i += 2) using (StreamWriter w = new StreamWriter(zip.CreateEntry(entries[i]).Open())) w.Write(entries[i + 1]);
        }
    }

    static ScreenThings Things { get { return GameObject.Find("Things(Clone)").GetComponent<ScreenThings>(); } }

    static ThingItem[] Items { get { return Things.oTable.GetComponentsInChildren<ThingItem>(); } }

    static string Shown()
    {
        ScreenThings s = Things;
        return s.oThingName.text + "|" + s.oActualName.text + "|" + s.oNumKilled.text;
    }

    static string[] Models()
    {
        return Things.oDisplayBase.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name).ToArray();
    }

    [Fact]
    public void MenuHidesFiveCategoriesPointsToSkavenWhenDueAndOpensTheChosenOne()
    {
        TestEnv.Fresh();
        ToMainMenu();
        GameState.GetInstance().TutorialStep = 3;
        Go("Collection");

        Assert.Equal(State.InThingsMenu, UIController.GetInstance().currentState);
        Assert.All(new[] { "Human", "Elf", "Chaos", "Big", "Scaly" }, b => Assert.Null(GameObject.Find(b)));
        Assert.All(new[] { "Skaven", "Dwarf", "Green", "Dead" }, b => Assert.NotNull(GameObject.Find(b)));
        Vector3 hand = GameObject.Find("Tutorial Hand").transform.position;
        Vector3 skaven = GameObject.Find("Skaven").transform.position;
        Assert.Equal(skaven.x + 200f, hand.x, 3);
        Assert.Equal(skaven.y, hand.y, 3);

        Go("Green");
        Assert.Equal(State.InThings, UIController.GetInstance().currentState);
        Assert.Equal(2, Items.Length);
        Assert.Null(GameObject.Find("Tutorial Hand"));
    }

    [Fact]
    public void ListShowsKillsSwapsModelsAndTurnsByDrag()
    {
        TestEnv.Fresh();
        ToMainMenu();
        GameState.GetInstance().RecordKills(new Dictionary<string, int> { { "ratgrunt", 1 }, { "ratbrute", 3 } });
        Go("Collection");
        Go("Skaven");

        Assert.Equal(new[] { "Rat Grunt", "Rat Brute" }, Items.Select(i => i.oName.text));
        Assert.Equal("Rat Grunt|( Clan rat )|1 kill", Shown());
        Assert.True(Items[0].oCheckmark.activeSelf);
        Assert.Equal(new[] { "ratgrunt(Clone)" }, Models());

        Items[1].SendMessage("OnClick");
        Engine.Tick();
        Assert.Equal("Rat Brute|( Armoured rat )|3 kills", Shown());
        Assert.Equal(new[] { false, true }, Items.Select(i => i.oCheckmark.activeSelf));
        Assert.Equal(new[] { "ratbrute(Clone)", "ratbrute_club(Clone)", "ratbrute_shield(Clone)" }, Models());
        Assert.Equal(Color.white, Shader.GetGlobalColor("_EnvironmentColor"));

        Engine.Touch(new Vector2(100, 100));
        Engine.Tick();
        Engine.Touch(new Vector2(140, 100));
        Engine.Tick();
        Engine.Release();
        Assert.Equal(280f, Things.oDisplayBase.transform.localEulerAngles.y, 2);

        Go("Back");
        Go("Dwarf");
        Assert.Equal(new[] { "??????", "??????" }, Items.Select(i => i.oName.text));
        Assert.Equal("??????|(???)|???", Shown());
        Assert.Equal(Color.black, Shader.GetGlobalColor("_EnvironmentColor"));
    }

    // Blocked: the first commit's GameState.HasDLC answers true for every product, so the store
    // counts all as owned and lists none. Passes once HasDLC reads the owned list.
    [Fact]
    public void StoreListsProductsNotOwnedInTheirRowTypes()
    {
        TestEnv.Fresh();
        ToMainMenu();
        Go("Store");

        GameObject store = GameObject.Find("Store(Clone)");
        StoreItem army = Assert.Single(store.GetComponentsInChildren<StoreItem>());
        Assert.Equal("1", army.oWarlords.text);
        Assert.False(army.oPromo.gameObject.activeSelf);
        StoreCurrencyItem[] packs = store.GetComponentsInChildren<StoreCurrencyItem>();
        Assert.Equal(new[] { "500", "2000" }, packs.Select(p => p.oQuantity.text));
        Assert.Equal(new[] { false, true }, packs.Select(p => p.oShards.gameObject.activeSelf));

        GameState.GetInstance().AddDLC("DLC_SANDKINGS");
        Go("Back");
        Go("Store");
        Assert.Empty(GameObject.Find("Store(Clone)").GetComponentsInChildren<StoreItem>());
    }

    // A bundled thing comes from its zip in the download cache, and so do its two spawner prefabs
    // (the zombie names them by inactive stand-ins of its own).
    [Fact]
    public void BundledThingAndItsSpawnerPrefabsLoadFromItsBundle()
    {
        TestEnv.Fresh();
        Zip(Path.Combine(Application.persistentDataPath, "things"),
            "zombie.prefab", "{\"name\": \"zombie\", \"components\": [{\"type\": \"ThingTracker\", \"OrthoSize\": 1.5}, {\"type\": \"ObjectSpawn\", " +
                "\"Spawners\": [{\"oPrefab\": \"/zombie_arm\"}, {\"oPrefab\": \"/zombie_head\"}]}], " +
                "\"children\": [{\"name\": \"zombie_arm\", \"active\": false}, {\"name\": \"zombie_head\", \"active\": false}]}",
            "zombie_arm.prefab", "{\"name\": \"zombie_arm\", \"children\": [{\"name\": \"Bundled arm\"}]}",
            "zombie_head.prefab", "{\"name\": \"zombie_head\", \"children\": [{\"name\": \"Bundled head\"}]}");
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "_version.txt"), "name: things\n");
        ToMainMenu();
        GameState.GetInstance().RecordKills(new Dictionary<string, int> { { "zombie", 2 } });
        Go("Collection");
        Go("Dead");

        Items[1].SendMessage("OnClick");
        Wait(0.5f);
        Assert.Equal("Zombie|( Walking corpse )|2 kills", Shown());
        Assert.Equal(1.5f, Things.oOrthoCamera.orthographicSize);
        Transform zombie = Things.oDisplayBase.transform.Find("zombie(Clone)");
        Assert.NotNull(zombie.Find("zombie_arm(Clone)/Bundled arm"));
        Assert.NotNull(zombie.Find("zombie_head(Clone)/Bundled head"));
    }

    // Once the Skaven are visited the list points back out, but only after four seconds.
    [Fact]
    public void ExitPointerComesFourSecondsAfterTheVisit()
    {
        TestEnv.Fresh();
        ToMainMenu();
        GameState.GetInstance().TutorialStep = 3;
        Go("Collection");
        Go("Skaven");

        Assert.True(TutorialManager.GetInstance().PointToExitThings());
        Assert.Null(GameObject.Find("Tutorial Hand"));
        Wait(2.5f);
        Assert.NotNull(GameObject.Find("Tutorial Hand"));
    }
}
