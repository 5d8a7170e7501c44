/*
 * Build registers Load with the engine, then creates every object through New, which makes it
 * inactive, parents it if asked and adds the given components; Build then sets tags and fields and
 * activates it. Fades gives a scrim a Loading label and a pair of disabled alpha tweens. Load
 * answers the Reboot scene by having the engine destroy all objects and calling Build again.
 */
using System;
using UnityEngine;

/// <summary>
/// Builds the objects of the game's main scene that the code finds by name, tag or type, as a
/// scene load does: managers before the UIController, each object put together inactive, its
/// fields set, then activated.
/// </summary>
public static class MainScene
{
    public static void Build()
    {
        // From here on, scene loads asked of the engine reach Load.
        Engine.SceneLoader = Load;
        // Each manager gets its own object named after its type and is activated straight away, in
        // this list's order, before any scene object below exists.
        foreach (Type manager in new Type[] { typeof(GameState), typeof(S3Manager), typeof(BundleManager), typeof(TutorialManager),
            typeof(MapManager), typeof(MissionManager), typeof(PurchaseManager), typeof(InputManager), typeof(GameLogic) })
        {
            New(manager.Name, null, manager).SetActive(true);
        }

        New("CDN", null, typeof(ConfigParser), typeof(VersionParser), typeof(DownloadManager)).SetActive(true);

        GameObject pool = New("ObjectPool", null, typeof(ObjectPool));
        pool.tag = "ObjectPool";
        pool.SetActive(true);
        New("MainObjectPool", null, typeof(MainObjectPool)).SetActive(true);

        // Visuals and Dust are children of the still inactive wheel, so they only come alive when
        // the wheel does.
        GameObject wheel = New("Doomwheel", null, typeof(Player));
        Player player = wheel.GetComponent<Player>();
        player.oVisuals = New("Visuals", wheel.transform);
        player.oDust = New("Dust", wheel.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        wheel.SetActive(true);

        GameObject main = New("Main Camera", null, typeof(Camera), typeof(Skybox), typeof(CamSequence), typeof(CameraController));
        main.tag = "MainCamera";
        CameraController follow = main.GetComponent<CameraController>();
        follow.oDoomwheel = player;
        follow.oOffsets = new Vector3[] { new Vector3(0, 3, -10), new Vector3(0, 3, -11), new Vector3(0, 3, -12) };
        follow.oBoostOffsets = new Vector3[] { new Vector3(0, 0, -2), new Vector3(0, 0, -2), new Vector3(0, 0, -2) };
        follow.oRotations = new Vector3[] { new Vector3(10, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 0) };
        // The intro sequence is the CamSequence on this same object, given the wheel as its target
        // and this camera's transform as its camera.
        follow.oSequenceIntro = main.GetComponent<CamSequence>();
        follow.oSequenceIntro.oTarget = wheel.transform;
        follow.oSequenceIntro.oCamera = main.transform;
        main.SetActive(true);

        GameObject back = New("Background Camera", null, typeof(Camera), typeof(Transition));
        // Transition is handed over as the ScreenScrim that Fades fills; the same component then
        // gets its Parchment material.
        Fades(back, back.GetComponent<Transition>());
        back.GetComponent<Transition>().Effect = new Material("Parchment");
        back.SetActive(true);

        New("UI Camera frontend", null, typeof(UICamera), typeof(Camera)).SetActive(true);
        New("UI Camera in-game", null, typeof(UICamera), typeof(Camera)).SetActive(true);

        GameObject cutout = New("Quad cutout", null, typeof(TransitionCutout));
        Fades(cutout, cutout.GetComponent<TransitionCutout>());
        cutout.SetActive(true);

        GameObject hand = New("Tutorial Hand", null, typeof(UISprite), typeof(TutorialHand));
        hand.GetComponent<TutorialHand>().oCircle = New("Circle", hand.transform, typeof(UISprite)).GetComponent<UISprite>();
        hand.SetActive(true);

        // The UI Root comes last, once the managers, cameras and scrims exist; its panels and
        // watermark are its children and wake when it is activated.
        GameObject root = New("UI Root", null, typeof(UIController));
        UIController ui = root.GetComponent<UIController>();
        ui.RootPanel = New("Root Panel", root.transform, typeof(UIPanel)).GetComponent<UIPanel>();
        ui.PopupPanel = New("Popup Panel", root.transform, typeof(UIPanel)).GetComponent<UIPanel>();
        ui.oWatermark = New("Watermark", root.transform, typeof(UILabel)).GetComponent<UILabel>();
        ui.DefaultSkybox = new Material("Default Skybox");
        root.SetActive(true);
    }

    // The Reboot scene starts the game over: every object goes and the main scene is built again.
    static void Load(string scene)
    {
        if (scene == "Reboot")
        {
            // Destroying first keeps the rebuilt objects from sitting beside the old ones.
            Engine.DestroyAll();
            Build();
        }
    }

    static GameObject New(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // The object starts inactive so that components added below do not wake before their
        // fields are set and the object is activated.
        go.SetActive(false);
        if (null != parent)
        {
            go.transform.SetParent(parent, false);
            // A child is made active itself but stays inactive in the hierarchy while its parent
            // is inactive, so it wakes together with its parent.
            go.SetActive(true);
        }
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    // The half-second fades of a scrim: group 0 to opaque, group 1 to clear, each ending in EndFade.
    static void Fades(GameObject go, ScreenScrim scrim)
    {
        scrim.oText = New("Loading", go.transform, typeof(UILabel)).GetComponent<UILabel>();
        for (int group = 0; group < 2; group++)
        {
            TweenAlpha fade = go.AddComponent<TweenAlpha>();
            // Each tween starts disabled so that it only runs when something enables it.
            fade.enabled = false;
            fade.tweenGroup = group;
            // from = group and to = 1 - group give 0 to 1 for group 0 and 1 to 0 for group 1.
            fade.from = group;
            fade.to = 1 - group;
            fade.duration = 0.5f;
            fade.eventReceiver = go;
            fade.callWhenFinished = "EndFade";
        }
    }
}
