/*
 * Boots the scene on files written into a local folder named by S3_ROOT, which stands as the
 * bucket, and checks what each boot step leaves behind: parsed settings and flags, the cached and
 * pending bundle lists, the download cache on disk, the bundle manager's file per key, loaded
 * translations and the UI state. Put writes a bucket key as a file, Cache names a file in the
 * download cache, and each test calls TestEnv.Fresh before writing its files and TestEnv.Boot
 * after. The failure test also captures the log to count retries and answers the popup.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = UIController.State;

// The boot's content steps as a new user meets them: the example's scene started on objects placed
// under a temporary S3_ROOT (settings file, manifest, bundles, translations).
public class ContentBootTests
{
    /// <summary>
    /// 32-hex-digit suffixes, so file names such as ui_ + Md5A share the bundle key "ui".
    /// </summary>
    const string Md5A = ContentTests.Md5A, Md5B = ContentTests.Md5B;

    static string Bucket { get { return Path.Combine(Environment.GetEnvironmentVariable("S3_ROOT"), "doomwheel"); } }
    static string Cache(string file) { return Path.Combine(Application.persistentDataPath, file); }
    static State Now { get { return UIController.GetInstance().currentState; } }

    /// <summary>
    /// Keys may hold folders, e.g. "1.0/android/android.manifest", so the parent folders are made
    /// first.
    /// </summary>
    static void Put(string key, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Bucket, key)));
        File.WriteAllText(Path.Combine(Bucket, key), text);
    }

    /// <summary>
    /// For client 1.1.2, the rows expect: with "+1.1.2" and "~1.1.2=1.0", version 1.0 and no flag;
    /// with a further "+1.2.0", NewVersion; "# staff" then "version=2.0" gives 2.0 and Blacklist;
    /// unreadable text or no file keeps the stored 0.9 and sets Offline.
    /// </summary>
    [Theory]
    [InlineData("+1.1.2\n~1.1.2=1.0", "1.0", false, false, false)]
    [InlineData("+1.1.2\n+1.2.0\n~1.1.2=1.0", "1.0", false, true, false)]
    [InlineData("# staff\nversion=2.0", "2.0", true, false, false)]
    [InlineData("hello", "0.9", false, false, true)]
    [InlineData(null, "0.9", false, false, true)]
    public void SettingsFileGivesVersionAndFlags(string settings, string version, bool blacklist, bool newVersion, bool offline)
    {
        TestEnv.Fresh();
        // The stored version is seeded so the offline rows show it is kept; the last assertion
        // checks it is replaced by what the settings give.
        PlayerPrefs.SetString("ConfigVersion", "0.9");
        if (settings != null) Put("android.txt", settings);
        TestEnv.Boot();

        ConfigParser config = ConfigParser.GetInstance();
        Assert.Equal(version, config.BundleVersion);
        Assert.Equal(blacklist, config.Blacklist);
        Assert.Equal(newVersion, config.NewVersion);
        Assert.Equal(offline, config.Offline);
        Assert.Equal(version, PlayerPrefs.GetString("ConfigVersion", null));
        // A blacklisted or outdated client waits on its popup; every other case moves on.
        Assert.Equal(blacklist || newVersion, Now == State.InDownloadConfig);
    }

    [Fact]
    public void ManifestIsReadIntoCachedAndPendingLists()
    {
        TestEnv.Fresh();
        Put("android.txt", "+1.1.2\n~1.1.2=1.0");
        // Comment, "~" and "+" lines and "size:" add no names; "Name: Pic.HD" and "name: pic.sd"
        // are read without regard to case and collapse to the one pic variant for the device's
        // resolution.
        Put("1.0/android/android.manifest", "# bundles\n~1.1.2\n+1.1.2\nname: ui\nName: Pic.HD\nname: pic.sd\nsize: 10\n");
        File.WriteAllText(Cache("_version.txt"), "name: ui\nname: old\n");
        TestEnv.Boot();

        VersionParser versions = GameObject.Find("CDN").GetComponent<VersionParser>();
        // The cached list is _version.txt as written, including "old", which the manifest no
        // longer names.
        Assert.Equal(new[] { "ui", "old" }, versions.CachedDownloads);
        Assert.Equal(new[] { "ui", "pic." + Device.Resolution }, versions.PendingDownloads);
    }

    [Fact]
    public void DownloadRefreshesTheCacheAndLoadsTranslations()
    {
        TestEnv.Fresh();
        Put("android.txt", "+1.1.2\n~1.1.2=1.0");
        // The bucket holds no file for "keep": a bundle whose name is already cached is not
        // fetched again, as its untouched "kept" content shows.
        Put("1.0/android/android.manifest", "name: keep\nname: ui_" + Md5B + "\nname: localization\n");
        Put("1.0/android/ui_" + Md5B, "new");
        ContentTests.Zip(Path.Combine(Bucket, "1.0/android/localization"), "Localization.txt", "KEY,English\nSTR_CONTENT_TEST,From the bundle");
        File.WriteAllText(Cache("_version.txt"), "name: keep\nname: ui_" + Md5A + "\n");
        File.WriteAllText(Cache("keep"), "kept");
        File.WriteAllText(Cache("ui_" + Md5A), "old");
        TestEnv.Boot();

        Assert.Equal("kept", File.ReadAllText(Cache("keep")));
        Assert.Equal("new", File.ReadAllText(Cache("ui_" + Md5B)));
        // The older file of the same key is deleted and _version.txt is rewritten to the
        // manifest's names in order.
        Assert.False(File.Exists(Cache("ui_" + Md5A)));
        Assert.Equal(new[] { "name: keep", "name: ui_" + Md5B, "name: localization" }, File.ReadAllLines(Cache("_version.txt")));
        Assert.Equal("ui_" + Md5B, BundleManager.GetInstance().GetInfo("ui").Filename);
        Assert.True(BundleManager.IsCompleteSet());
        // The "localization" entry is a zip bundle whose Localization.txt feeds the translation
        // table.
        Assert.Equal("From the bundle", Localization.Get("STR_CONTENT_TEST"));
        Assert.NotEqual(State.InDownloadAssets, Now);
    }

    // The next bundle in the list is still downloaded. Yes goes on to the title with the cached
    // copy; No boots again, and the bundle, now in the bucket, is downloaded.
    [Theory]
    [InlineData("Yes")]
    [InlineData("No")]
    public void MissingBundleIsTriedFourTimesKeepsTheCachedOneAndAsksToGoOnOrRetry(string answer)
    {
        TestEnv.Fresh();
        Put("android.txt", "+1.1.2\n~1.1.2=1.0");
        // The bucket has maps but not ui_ + Md5B, while the cache holds the older ui file.
        Put("1.0/android/android.manifest", "name: ui_" + Md5B + "\nname: maps_" + Md5A + "\n");
        Put("1.0/android/maps_" + Md5A, "maps");
        File.WriteAllText(Cache("_version.txt"), "name: ui_" + Md5A + "\n");
        File.WriteAllText(Cache("ui_" + Md5A), "old");
        string log = ContentTests.Logged(TestEnv.Boot);

        // Four logged failures for the one missing file, yet one failed download counted.
        Assert.Equal(4, log.Split('\n').Count(l => l.Contains("unable to download: ui_" + Md5B)));
        Assert.Equal(1, GameObject.Find("CDN").GetComponent<DownloadManager>().NumberOfFailedDownloads);
        Assert.Equal("old", File.ReadAllText(Cache("ui_" + Md5A)));
        Assert.Equal("maps", File.ReadAllText(Cache("maps_" + Md5A)));
        // _version.txt records the files the cache actually holds: the old ui and the new maps.
        Assert.Equal(new[] { "name: ui_" + Md5A, "name: maps_" + Md5A }, File.ReadAllLines(Cache("_version.txt")));
        Assert.False(BundleManager.IsCompleteSet());
        Assert.Equal("Download failed", GameObject.Find("GenPop(Clone)").GetComponent<GenPop>().oTitle.text);
        Assert.Equal(State.InDownloadAssets, Now);

        // Only for "No" is the file put in the bucket, so the reboot can fetch it.
        if (answer == "No") Put("1.0/android/ui_" + Md5B, "new");
        TestEnv.Click(answer);
        // Three seconds cover the answer's transition to the title.
        TestEnv.Wait(3f);
        Assert.Equal(State.InTitle, Now);
        Assert.Equal(answer == "No", Engine.LoadedScenes.Contains("Reboot"));
        Assert.Equal(answer == "Yes" ? "ui_" + Md5A : "ui_" + Md5B, BundleManager.GetInstance().GetInfo("ui").Filename);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LocalizationUpdaterLoadsFetchedOrCachedTranslations(bool inBucket)
    {
        TestEnv.Fresh();
        if (inBucket) Put("Localization.csv", "KEY,English\nSTR_CONTENT_TEST,Fetched");
        File.WriteAllText(Cache("Localization.csv"), "KEY,English\nSTR_CONTENT_TEST,Cached");
        TestEnv.Boot();
        // The state after Boot, to show the updater's finish moves the UI on.
        State before = Now;

        LocalizationUpdater.StartDownloadLocalizationAsync();
        for (int i = 0; i < 3; i++) Engine.Tick();

        string expected = inBucket ? "Fetched" : "Cached";
        Assert.Equal(expected, Localization.Get("STR_CONTENT_TEST"));
        // Fetched text overwrites the cache; with nothing in the bucket the cached file is loaded
        // and left as it was.
        Assert.Equal("KEY,English\nSTR_CONTENT_TEST," + expected, File.ReadAllText(Cache("Localization.csv")));
        Assert.NotEqual(before, Now);
    }
}
