/*
 * Exercises the bundle manager and the bundle editor without the UI. Bundles are zip files written
 * into the download cache, registered by file name, then requested by asset path, by bundle and
 * name, as a whole, or as a scene; the replies arrive through the success and failure delegates
 * over the following ticks. The editor tests upload from a Bundles folder into the S3_ROOT bucket
 * and read back through the log. Ticks, Logged and Zip are shared with the other test classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Content that needs no UIController: asset bundles from the cache, and the bundle editor's S3 uploads.
public class ContentTests
{
    /// <summary>
    /// Hash-like suffixes: a 32-hex-digit "_" suffix is stripped to find a bundle's key, e.g. maps_
    /// + Md5A + ".unity3d" gives "maps".
    /// </summary>
    internal const string Md5A = "0123456789abcdef0123456789abcdef";
    internal const string Md5B = "fedcba9876543210fedcba9876543210";

    internal static void Ticks(int n = 10)
    {
        for (int i = 0; i < n; i++) Engine.Tick();
    }

    // What the engine logs (standard output) while the action runs.
    internal static string Logged(Action action)
    {
        // Console.Out is restored in finally, so a failing action cannot leave later output going
        // into this writer; only a normal return gives back the text.
        TextWriter oldOut = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(oldOut); }
        return log.ToString();
    }

    // A zip bundle in the download cache: entries given as name, content pairs.
    internal static void Zip(string path, params string[] entries)
    {
        // ZipArchiveMode.Create through ZipFile.Open creates a new file and throws if one is
        // already there, so each path is written once per fresh environment.
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            // Arguments are read as name, content pairs; an odd count runs past the end of the
            // array and throws.
            for (int i = 0; i < entries.Length; i += 2)
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry(entries[i]).Open())) w.Write(entries[i + 1]);
            }
        }
    }

    static BundleManager StartBundles(params string[] cachedFiles)
    {
        new GameObject("Bundles").AddComponent<BundleManager>();
        // One tick lets the new manager start before the cached file names are registered with it.
        Engine.Tick();
        // Registered in argument order, so with two files of one key the later one is registered
        // last.
        foreach (string file in cachedFiles) BundleManager.GetInstance().UpdateBundleInfo(file);
        return BundleManager.GetInstance();
    }

    [Fact]
    public void BundlesDeliverAssetsAndScenesFromCachedZip()
    {
        TestEnv.Fresh();
        string file = "ui_" + Md5A + ".unity3d";
        Zip(Path.Combine(Application.persistentDataPath, file), "icon.prefab", "{\"name\": \"icon\"}", "notes.txt", "hello");
        BundleManager bundles = StartBundles(file);
        Dictionary<int, string> got = new Dictionary<int, string>();
        // Each reply is stored under its request id as "bundle/file:payload", with a TextAsset's
        // text, a GameObject's name or "none".
        BundleManager.RequestSuccess ok = (id, b, f, asset) => got[id] = b + "/" + f + ":" + (asset is TextAsset ? ((TextAsset)asset).text : asset is GameObject ? asset.name : "none");
        BundleManager.RequestFailure fail = (id, b, f, error) => got[id] = error;

        int icon = bundles.RequestAsync("ui/icon", typeof(GameObject), ok, fail);
        // Bundle and name given apart; "notes" finds the notes.txt entry without its extension.
        int notes = bundles.RequestAsync("ui", "notes", typeof(TextAsset), ok, fail);
        int all = bundles.RequestAllAsync("ui", ok, fail);
        int scene = bundles.RequestSceneAsync("ui", "Level1", ok, fail);
        Ticks(20);

        Assert.Equal("ui/icon:icon", got[icon]);
        Assert.Equal("ui/notes:hello", got[notes]);
        // A whole-bundle load and a scene load report no asset; the scene request gives its name
        // as the file and adds the scene to the loaded scenes.
        Assert.Equal("ui/:none", got[all]);
        Assert.Equal("ui/Level1:none", got[scene]);
        Assert.Contains("Level1", Engine.LoadedScenes);

        // A bundle that a load of all its assets keeps loaded serves the next request as it is.
        bundles.RequestAllAsync("ui", ok, fail);
        Ticks(5);
        int again = bundles.RequestAsync("ui", "notes", typeof(TextAsset), ok, fail);
        Ticks(5);
        Assert.Equal("ui/notes:hello", got[again]);
    }

    [Fact]
    public void BundleRequestsReportTheirFailures()
    {
        TestEnv.Fresh();
        string file = "ui_" + Md5A + ".unity3d";
        Zip(Path.Combine(Application.persistentDataPath, file), "notes.txt", "hello");
        BundleManager bundles = StartBundles(file);
        List<string> errors = new List<string>();
        BundleManager.RequestFailure fail = (id, b, f, error) => errors.Add(error);

        // The six requests go wrong in turn: no '/', an empty bundle before the '/', an empty
        // bundle, an empty scene, an unknown bundle, and a name missing from the zip. The errors
        // must arrive in this same order.
        bundles.RequestAsync("icon", typeof(GameObject), null, fail);
        bundles.RequestAsync("/icon", typeof(GameObject), null, fail);
        bundles.RequestSceneAsync("", "Level1", null, fail);
        bundles.RequestSceneAsync("ui", "", null, fail);
        bundles.RequestAsync("maps", "icon", typeof(GameObject), null, fail);
        bundles.RequestAsync("ui", "ghost", typeof(TextAsset), null, fail);
        Ticks(20);

        Assert.Equal(new[] { "Unable to extract bundle from path (missing /)", "Unable to extract bundle from path (null of empty)",
            "Incorrect bundle (null of empty)", "Incorrect scene (null of empty)", "Bundle info not found", "Asset not found in bundle!" }, errors);
    }

    [Fact]
    public void NewerFileOfABundleKeyReplacesTheCachedOne()
    {
        TestEnv.Fresh();
        // "v2" is not a 32-hex-digit suffix, so it stays in the key.
        Assert.Equal("maps", BundleManager.GetBundleKey("maps_" + Md5A + ".unity3d"));
        Assert.Equal("maps_v2", BundleManager.GetBundleKey("maps_v2.unity3d"));
        Zip(Path.Combine(Application.persistentDataPath, "ui_" + Md5A + ".unity3d"), "notes.txt", "old");
        Zip(Path.Combine(Application.persistentDataPath, "ui_" + Md5B + ".unity3d"), "notes.txt", "new");
        // Both files share the key "ui"; the expected "new" comes from the second, ui_ + Md5B.
        BundleManager bundles = StartBundles("ui_" + Md5A + ".unity3d", "ui_" + Md5B + ".unity3d");
        string text = null;
        bundles.RequestAsync("ui/notes", typeof(TextAsset), (id, b, f, asset) => text = ((TextAsset)asset).text, null);
        Ticks(5);

        Assert.Equal("new", text);
    }

    static S3AssetBundlesEditor StartEditor()
    {
        GameObject go = new GameObject("Bundle editor");
        // The object stays inactive while the toggle and inputs are wired, so the editor only
        // starts on SetActive(true) with all its fields in place.
        go.SetActive(false);
        S3AssetBundlesEditor editor = go.AddComponent<S3AssetBundlesEditor>();
        editor.oVerbose = go.AddComponent<Toggle>();
        editor.oIosVersion = new GameObject("ios").AddComponent<InputField>();
        editor.oAndroidVersion = new GameObject("android").AddComponent<InputField>();
        go.SetActive(true);
        return editor;
    }

    [Fact]
    public void BundleEditorUploadsAndFetchesAndKeepsItsFields()
    {
        TestEnv.Fresh();
        // The editor works with relative Bundles/ paths, so the current directory is moved beside
        // persistentDataPath and put back in finally.
        string work = Path.GetDirectoryName(Application.persistentDataPath);
        string bucket = Path.Combine(Environment.GetEnvironmentVariable("S3_ROOT"), "doomwheel");
        string oldDir = Directory.GetCurrentDirectory();
        try
        {
            Directory.SetCurrentDirectory(work);
            Directory.CreateDirectory("Bundles/1.0/android");
            File.WriteAllText("Bundles/1.0/android/ui.unity3d", "bundle");
            File.WriteAllText("Bundles/1.0/android/android.manifest", "name: ui.unity3d");
            File.WriteAllText("Bundles/android.txt", "+1.1.2");
            new GameObject("S3").AddComponent<S3Manager>();
            S3AssetBundlesEditor editor = StartEditor();
            Engine.Tick();
            // Each value is set both on its control and through the editor's setter.
            editor.oVerbose.isOn = true;
            editor.SetVerbose(true);
            editor.oAndroidVersion.text = "1.0";
            editor.SetAndroid("1.0");

            editor.UploadAndroid();
            editor.UploadManifestAndroid();
            Ticks(3);
            Assert.Equal("bundle", File.ReadAllText(Path.Combine(bucket, "1.0/android/ui.unity3d")));
            Assert.Equal("name: ui.unity3d", File.ReadAllText(Path.Combine(bucket, "1.0/android/android.manifest")));
            Assert.Equal("+1.1.2", File.ReadAllText(Path.Combine(bucket, "android.txt")));

            string log = Logged(() => { editor.DownloadVersionAndroid(); editor.DownloadManifestAndroid(); Ticks(3); });
            // With verbose on, each fetch logs its key and then the fetched text.
            Assert.Contains("Get successful for android.txt\n[Log] +1.1.2", log);
            Assert.Contains("Get successful for 1.0/android/android.manifest\n[Log] name: ui.unity3d", log);

            // The rebuilt editor gets verbose and the Android version back from what the first one
            // kept; the iOS field, never set, shows "0.0.0".
            UnityEngine.Object.Destroy(editor.gameObject);
            Engine.Tick();
            S3AssetBundlesEditor again = StartEditor();
            Assert.True(again.oVerbose.isOn);
            Assert.Equal("1.0", again.oAndroidVersion.text);
            Assert.Equal("0.0.0", again.oIosVersion.text);
        }
        finally
        {
            Directory.SetCurrentDirectory(oldDir);
        }
    }
}
