/*
 * Keeps a registry of asset bundles, keyed by file name with its extension and any 32-character
 * suffix after the last '_' removed, and loads single assets, whole bundles or scenes from them on
 * request. Files are registered through UpdateBundleInfo. Content is requested through the
 * RequestAsync family, which checks the arguments, assigns an id and runs RequestCoroutine.
 * Concurrent requests share each BundleInfo through its reference count and downloading flag: the
 * request that finds itself the only holder downloads the bundle with WWW, and others poll until
 * that download ends. The last request to release a bundle unloads it unless that request asked
 * for every asset. A PlayerPrefs flag records whether a complete set of bundles was downloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;

public class BundleManager : BaseManager
{
    /// <summary>
    /// Set by the first Awake; GetInstance returns null until then.
    /// </summary>
    private static BundleManager _instance = null;
    /// <summary>
    /// Maps a bundle key from GetBundleKey to its BundleInfo. It is created in Start, so lookups
    /// and registrations need Start to have run first.
    /// </summary>
    private Dictionary<string, BundleInfo> Bundles;
    /// <summary>
    /// PlayerPrefs key whose value 1 marks a complete download set; a missing key reads as 0.
    /// </summary>
    private const string CompleteSetKey = "CompleteSet";

    protected BundleManager() { }

    public static BundleManager GetInstance()
    {
        return _instance;
    }

    protected void Awake()
    {
        // A second instance destroys its GameObject and leaves _instance to the first.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        _instance = this;
    }

    private void Start()
    {
        Bundles = new Dictionary<string, BundleInfo>();

        // These inherited steps run back to back here, right after the registry exists.
        BeginInitialization();

        ReadyToComplete();
        CompleteInitialization();
    }

    /// <summary>
    /// Both suffixes are cut at their last occurrence. "music_" plus a 32-character suffix plus
    /// ".unity3d" becomes "music", while "ui_v2.bundle" becomes "ui_v2" because "v2" is not 32
    /// characters long. A name without '.' goes straight to the suffix check. filename must not be
    /// null.
    /// </summary>
    public static string GetBundleKey(string filename)
    {
        string key = filename;

        // Remove extension
        if (filename.LastIndexOf('.') != -1)
        {
            key = filename.Remove(filename.LastIndexOf('.'));
        }

        // Remove MD5
        if (key.LastIndexOf('_') != -1)
        {
            string md5 = key.Substring(key.LastIndexOf('_') + 1);

            // MD5s are 32byte long
            if (md5.Length == 32)
            {
                return key.Remove(key.LastIndexOf('_'));
            }

            return key;
        }

        return key;
    }

    // Add a new BundleInfo object
    private void AddBundleInfo(string filename)
    {
        // Dictionary.Add throws on a duplicate key, so this is only reached from UpdateBundleInfo
        // after the key was found absent.
        BundleInfo info = new BundleInfo(filename);

        string key = GetBundleKey(filename);

        DebugLog("Add remote Bundle with name " + filename + " and " + key);
        Bundles.Add(key, info);
    }

    // Add a new BundleInfo object or point an existing one at a newer file
    public void UpdateBundleInfo(string filename)
    {
        BundleInfo info = null;

        string key = GetBundleKey(filename);
        DebugLog("Key for " + filename + " is " + key);

        // A known key with a different filename means a newer build of the same bundle. Two files
        // "music_" plus different 32-character suffixes share the key "music", so the existing
        // entry is repointed rather than duplicated.
        bool found = Bundles.TryGetValue(key, out info);
        if (found == true)
        {
            if (info.Filename == filename)
            {
                // It's the same bundle do nothing
                return;
            }

            DebugLog("Overwrite Bundle with name " + filename);
            info.Overwrite(filename);
        }
        // new to the client
        else
        {
            AddBundleInfo(filename);
        }
    }

    public void OpenAsync(string bundle)
    {

    }

    /// <summary>
    /// These no-op callbacks are substituted when a caller passes null, so the coroutine can invoke
    /// its callbacks without null checks.
    /// </summary>
    private void IgnoreSuccess(int id, string bundle, string file, UnityEngine.Object asset)
    {

    }

    private void IgnoreFailure(int id, string bundle, string file, string error)
    {

    }

    // Indicates the success closure to call when the asset has been successfully loaded
    public delegate void RequestSuccess(int id, string bundle, string file, UnityEngine.Object asset);

    // Indicates the failure closure to call if the asset failed to load
    public delegate void RequestFailure(int id, string bundle, string file, string error);

    /// <summary>
    /// The type argument plays no part on the loadAll path. success then receives a null asset, and
    /// the bundle stays loaded after the request ends.
    /// </summary>
    public int RequestAllAsync(string bundle, RequestSuccess success, RequestFailure failure)
    {
        return RequestAsync(bundle, null, typeof(TextAsset), success, failure, false, true);
    }

    /// <summary>
    /// Rejects an empty bundle or scene and any bundle name containing '/'. Each rejection calls
    /// failure with id -1 and starts no coroutine. failure defaults to a no-op so these checks can
    /// call it unconditionally.
    /// </summary>
    public int RequestSceneAsync(string bundle, string scene, RequestSuccess success, RequestFailure failure)
    {
        if (failure == null)
        {
            failure = new RequestFailure(IgnoreFailure);
        }

        if (string.IsNullOrEmpty(bundle))
        {
            failure(-1, bundle, scene, "Incorrect bundle (null of empty)");
            return -1;
        }

        if (string.IsNullOrEmpty(scene))
        {
            failure(-1, bundle, scene, "Incorrect scene (null of empty)");
            return -1;
        }

        if (bundle.LastIndexOf('/') > -1)
        {
            failure(-1, bundle, null, "Incorrect bundle formatting");
            return -1;
        }

        // The scene is loaded by name once the bundle is in memory; success then receives a null
        // asset.
        return RequestAsync(bundle, scene, typeof(Scene), success, failure, true, false);
    }

    /// <summary>
    /// Splits path at its last '/': "ui/menus/Logo" gives bundle "ui/menus" and file "Logo". A path
    /// without '/', or with an empty part on either side such as "/Logo" or "ui/", fails with id
    /// -1. path must not be null.
    /// </summary>
    public int RequestAsync(string path, Type type, RequestSuccess success, RequestFailure failure, bool scene = false, bool loadAll = false)
    {
        if (failure == null)
        {
            failure = new RequestFailure(IgnoreFailure);
        }

        if (path.LastIndexOf('/') == -1)
        {
            failure(-1, string.Empty, path, "Unable to extract bundle from path (missing /)");
            return -1;
        }

        string bundle = path.Remove(path.LastIndexOf("/"));
        string file = path.Substring(path.LastIndexOf("/") + 1);

        if (bundle == null || bundle.Length <= 0)
        {
            failure(-1, path, null, "Unable to extract bundle from path (null of empty)");
            return -1;
        }

        if (file == null || file.Length <= 0)
        {
            failure(-1, path, null, "Unable to extract file from path (null of empty)");
            return -1;
        }

        return RequestAsync(bundle, file, type, success, failure, scene, loadAll);
    }

    /// <summary>
    /// Each accepted request takes the next id from the static counter, starting at 1. The same id
    /// is passed to the callbacks so callers can match results to the ids they were given.
    /// </summary>
    public int RequestAsync(string bundle, string file, Type type, RequestSuccess success, RequestFailure failure, bool scene = false, bool loadAll = false)
    {
        RequestSuccess successCallback = success;
        RequestFailure failureCallback = failure;

        if (successCallback == null)
        {
            successCallback = new RequestSuccess(IgnoreSuccess);
        }

        if (failureCallback == null)
        {
            failureCallback = new RequestFailure(IgnoreFailure);
        }

        _requestId++;
        DebugLog("Starting async request " + _requestId);

        StartCoroutine(RequestCoroutine(_requestId, bundle, file, type, successCallback, failureCallback, scene, loadAll));

        return _requestId;
    }

    /// <summary>
    /// Static, so ids keep rising across all instances for the life of the process.
    /// </summary>
    private static int _requestId = 0;

    /// <summary>
    /// The first requester of a bundle downloads it unless it is still loaded; later ones wait on the
    /// downloading flag. Every exit path after IncrementRefCount must call DecrementRefCountAndFinalize
    /// exactly once.
    /// </summary>
    private IEnumerator RequestCoroutine(int requestId, string bundle, string file, Type type, RequestSuccess success, RequestFailure failure, bool scene, bool loadAll)
    {
        // Counts the 0.1 s polls made while another request is downloading.
        int safety = 0;

        BundleInfo info = GetInfo(bundle);
        // An unregistered bundle fails before the reference count is touched, so nothing has to be
        // released here.
        if (info == null)
        {
            Debug.Log("Bundle info is NULL!");

            if (TryCriticalSection(requestId, bundle, file, type, success, failure, scene, loadAll) == false)
            {
                failure(requestId, bundle, file, "Bundle info not found");
            }

            yield break;
        }
        Debug.Log("Bundle info is NOT NULL!");

        info.IncrementRefCount();

        // A count above 1 means another request holds this bundle. This request waits for any
        // download in progress instead of starting a second one, then uses whatever bundle that
        // download left.
        if (info.RefCount > 1)
        {
            Debug.Log("ref count is > 1!");

            // Wait until the bundle is avaliable to uncompress (and we have a safety)
            while (info.downloading == true)
            {
                // This becomes true on the 301st poll, after about 30 seconds of waiting. The
                // reference taken above is released before the timeout is reported.
                if (CheckAndIncrementLoopSafety(ref safety, bundle, file) == true)
                {
                    // Timeout
                    DecrementRefCountAndFinalize(info, loadAll);

                    if (TryCriticalSection(requestId, bundle, file, type, success, failure, scene, loadAll) == false)
                    {
                        failure(requestId, bundle, file, "Request timed out");
                    }

                    yield break;
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
        else if (info.bundle == null)
        {
            // Reached when this request is the only holder and no bundle is in memory. The
            // downloading flag set next is what waiting requests poll.
            string url = info.GetFullURL();
            Debug.Log("ref count is 1 for " + url);

            info.downloading = true;

            // Load the bundle
            WWW www = new WWW(url);
            Debug.Log("new WWW");

            yield return www;

            if (URLManager.CheckForError(www, url) == true)
            {
                Debug.Log("ERROR in WWW");
                www.Dispose();
                // The flag is cleared on error too, so waiters stop polling. They then find
                // info.bundle null and fail at the check below.
                DecrementRefCountAndFinalize(info, loadAll);
                info.downloading = false;

                if (TryCriticalSection(requestId, bundle, file, type, success, failure, scene, loadAll) == false)
                {
                    failure(requestId, bundle, file, "WWW failed!");
                }

                yield break;
            }
            else
            {
                Debug.Log("no error in WWW");
            }

            // Update file bundle
            info.bundle = www.assetBundle;
            info.downloading = false;

            www.Dispose();
        }

        DebugLog("id is " + requestId);
        // Catches a waiter whose holder's download failed, as well as a download that finished
        // without error but produced no bundle.
        if (info.bundle == null)
        {
            DecrementRefCountAndFinalize(info, loadAll);

            if (TryCriticalSection(requestId, bundle, file, type, success, failure, scene, loadAll) == false)
            {
                failure(requestId, bundle, file, "No asset bundle found at URL");
            }

            yield break;
        }
        else
        {
            Debug.Log("We have an asset bundle");
        }


        UnityEngine.Object asset = null;

        // Load the scene async if requested
        if (scene == true)
        {
            Debug.Log("Try to load scene " + file + " aysnc");
            // Additive mode adds the scene to those already open. The scene name has to belong to
            // the bundle just loaded.
            AsyncOperation op = SceneManager.LoadSceneAsync(file, LoadSceneMode.Additive);
            yield return op;

            if (op == null)
            {
                DecrementRefCountAndFinalize(info, loadAll);
                if (TryCriticalSection(requestId, bundle, file, type, success, failure, scene, loadAll) == false)
                {
                    failure(requestId, bundle, file, "Async request for scene failed!");
                }
                yield break;
            }
        }
        else if (loadAll == true)
        {
            Debug.Log("Load all");
            // The loaded assets are not passed on, and asset stays null. Because loadAll is true,
            // DecrementRefCountAndFinalize keeps the bundle in memory afterwards.
            AssetBundleRequest req = info.bundle.LoadAllAssetsAsync();
            yield return req;

            if (req == null)
            {
                DecrementRefCountAndFinalize(info, loadAll);
                if (TryCriticalSection(requestId, bundle, file, type, success, failure, scene, loadAll) == false)
                {
                    failure(requestId, bundle, file, "Async request for all assets failed!");
                }
                yield break;
            }
        }
        else
        {
            AssetBundleRequest req = info.bundle.LoadAssetAsync(file, type);
            yield return req;

            if (req == null)
            {
                DecrementRefCountAndFinalize(info, loadAll);
                if (TryCriticalSection(requestId, bundle, file, type, success, failure, scene, loadAll) == false)
                {
                    failure(requestId, bundle, file, "Async request for asset failed!");
                }
                yield break;
            }

            // A load that completes without a match for that name and type yields a null asset.
            if (req.asset == null)
            {
                DecrementRefCountAndFinalize(info, loadAll);
                if (TryCriticalSection(requestId, bundle, file, type, success, failure, scene, loadAll) == false)
                {
                    failure(requestId, bundle, file, "Asset not found in bundle!");
                }
                yield break;
            }

            asset = req.asset;
        }

        // The reference is released before success runs, so the bundle may already be unloaded.
        // With Unload(false) the returned asset stays usable.
        DecrementRefCountAndFinalize(info, loadAll);
        success(requestId, bundle, file, asset);
        DebugLog("Finished async request " + requestId);
        yield break;
    }

    /// <summary>
    /// Returns false, so every caller reports its failure through the failure callback.
    /// </summary>
    private bool TryCriticalSection(int requestId, string bundle, string file, Type type, RequestSuccess success, RequestFailure failure, bool scene, bool loadAll)
    {
        return false;
    }

    /// <summary>
    /// Unload(false) frees the bundle's data but leaves assets already loaded from it alive. A
    /// release made with loadAll keeps the bundle in memory even when it drops the last reference.
    /// </summary>
    private void DecrementRefCountAndFinalize(BundleInfo info, bool loadAll)
    {
        info.DecrementRefCount();
        if (info.RefCount == 0 && info.bundle != null && loadAll == false)
        {
            info.bundle.Unload(false);
        }
    }

    /// <summary>
    /// Unloads without checking or changing the reference count.
    /// </summary>
    public void UnloadAssetBundle(BundleInfo info)
    {
        if (info.bundle != null)
        {
            info.bundle.Unload(false);
        }
    }

    /// <summary>
    /// Returns null for an unknown key, which RequestCoroutine reports as "Bundle info not found".
    /// </summary>
    public BundleInfo GetInfo(string key)
    {
        BundleInfo info = null;
        bool success = Bundles.TryGetValue(key, out info);
        
        if (success == true)
        {
            return info;
        }

        DebugLog("Unable to find bundle for key " + key);

        return null;
    }

    /// <summary>
    /// Logs escalating warnings at polls 10, 50, 100 and 300, roughly 1, 5, 10 and 30 seconds at
    /// 0.1 s per poll, and returns true once count passes 300. count rises on every call, so each
    /// wait loop needs its own counter starting at 0.
    /// </summary>
    private bool CheckAndIncrementLoopSafety(ref int count, string bundle, string file)
    {
        if (count == 10)
        {
            Debug.Log("Warning(1): delay encountered loading " + bundle + "/" + file);
        }
        else if (count == 50)
        {
            Debug.LogWarning("Warning(2): major delay encountered loading " + bundle + "/" + file);
        }
        else if (count == 100)
        {
            Debug.LogError("Warning(3): critical delay encountered loading " + bundle + "/" + file);
        }
        else if (count == 300)
        {
            Debug.Log("Warning(4): timeout loading " + bundle + "/" + file);
        }

        count++;
        return count > 300;
    }

    private void DebugLog(string message)
    {
    }

    /// <summary>
    /// Reads 0 when the flag was never set, so a fresh install reports an incomplete set.
    /// </summary>
    public static bool IsCompleteSet()
    {
        return PlayerPrefs.GetInt(CompleteSetKey, 0) == 1;
    }

    public static void SetCompleteSet()
    {
        PlayerPrefs.SetInt(CompleteSetKey, 1);
    }
}
