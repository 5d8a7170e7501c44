/*
 * Brings the local bundle cache in line with a list of wanted file names. DownloadCoroutine splits
 * the wanted and cached names into files to keep, download and delete, then fetches the downloads
 * from S3 one at a time. AmazonCallback saves each file, retries failures and counts down the
 * pending downloads. When none remain, FinalizeDownloads deletes obsolete files, rewrites the
 * _version.txt manifest, registers the kept files with BundleManager and requests the localization
 * bundle. Failed downloads lead to a popup whose answer either continues offline or asks the UI to
 * retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;

public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// With 1, a file is requested only after the previous one has been saved or given up.
    /// </summary>
    private const int MaxDownloads = 1;
    /// <summary>
    /// -1 means no run is counting down. FinalizeDownloads resets it to -1, so a run cannot be
    /// finalized twice.
    /// </summary>
    private int numberOfPendingDownloads = -1;
    private int numberOfConcurrentDownloads;
    private int currentDownloadIndex;
    private int numberOfFailedDownloads;

    /// <summary>
    /// Working lists for one run: deletes holds cached files no longer wanted, downloads holds
    /// wanted files not cached, local holds every file that ends up on disk, and unmodifiedCached
    /// is the cache as it was at the start.
    /// </summary>
    private List<string> deletes;
    private List<string> downloads;
    private List<string> local;
    private List<string> unmodifiedCached;
    /// <summary>
    /// One entry per download in flight, holding its retry count; AmazonCallback finds an entry by
    /// file name.
    /// </summary>
    private List<DownloadRequest>    reqs;

    public DownloadManager()
    {
    }

    public int NumberOfFailedDownloads
    {
        get { return numberOfFailedDownloads; }
    }

    public int NumberOfPendingDownloads
    {
        get { return numberOfPendingDownloads; }
    }

    /// <summary>
    /// Counts wanted files missing from the cache. Pending [a, b, c] with cached [a, x] leaves 2,
    /// so a download is required.
    /// </summary>
    public bool IsDownloadRequired(List<string> pending, List<string> cached)
    {
        int count = pending.Count;
        
        foreach(string cachedFile in cached)
        {
            if(pending.Contains(cachedFile))
            {
                count--;
            }
        }

        return count > 0;
    }

    public void StartAllDownloadsAsync(List<string> pending, List<string> cached)
    {
        StartCoroutine(DownloadCoroutine(pending, cached));
    }

    private IEnumerator DownloadCoroutine(List<string> pending, List<string> cached)
    {
        numberOfFailedDownloads = 0;

        // An empty wanted list is handled as offline: the cache is kept as it is and nothing is
        // deleted.
        if (pending.Count == 0)
        {
            local = new List<string>(cached);
            FinalizeDownloads(false);

            yield break;
        }
        
        unmodifiedCached = new List<string>(cached);
        downloads = new List<string>(pending);
        deletes = new List<string>(cached);
        local = new List<string>();

        reqs = new List<DownloadRequest>(pending.Count);

        // Cached [a_1, b_1] with pending [a_1, b_2] gives local [a_1], downloads [b_2] and deletes
        // [b_1].
        foreach (string key in unmodifiedCached)
        {
            if (downloads.Contains(key))
            {
                DebugLog("Do not download (unchanged) " + key);
                deletes.Remove(key);
                downloads.Remove(key);
                local.Add(key);
            }
            else
            {
                DebugLog("Obsolete bundle (will be deleted) " + key);
            }
        }

        numberOfPendingDownloads = downloads.Count;
        numberOfConcurrentDownloads = 0;
        currentDownloadIndex = 0;
        
        // The index advances once AmazonCallback has saved a file or given it up, so with MaxDownloads
        // of 1 the next file starts only after the current one is done.
        while (currentDownloadIndex < downloads.Count)
        {
            if (numberOfConcurrentDownloads >= MaxDownloads)
            {
                DebugLog("Yield to current download");
                yield return new WaitForSeconds(0.1f);
                continue;
            }
            // download
            string key = downloads[currentDownloadIndex];
            numberOfConcurrentDownloads++;
            DebugLog("Download (new) " + key);
            DownloadRequest newReq = new DownloadRequest();
            newReq.key = key;
            newReq.retries = 0;
            reqs.Add(newReq);

            // The S3 key is the asset prefix plus the file name. AmazonCallback takes the part
            // after the last '/' to find the request again.
            string file = URLManager.GetAssetURLForAWS() + key;

            S3Manager.GetInstance().GetObjectAsync(URLManager.GetBucketName(), file,
                AmazonCallback, null);
        }
        // The Outer numberOfConcurrentDownloads will take care of this edge case when downloads don't fail.
        if (numberOfPendingDownloads == 0)
        {
            FinalizeDownloads(true);
        }
        yield break;
    }


    private void FinalizeDownloads(bool online)
    {
        numberOfPendingDownloads = -1;

        if (online)
        {
            foreach (string path in deletes)
            {
                DebugLog("Delete (old) " + path);

                // AWS stores the bundles directly so we need to add this
                string delPath = URLManager.GetCachePathForSystemIO() + path;

                File.Delete(delPath);
            }

            string manifest = URLManager.GetCachePathForSystemIO() + "_version.txt";

            // The manifest lists every file in local, including older builds kept after a failed
            // download.
            DeleteLocalManifest();

            StreamWriter writer = new StreamWriter(manifest);

            foreach (string path in local)
            {
                // Registration happens before the localization request below, so BundleManager
                // already knows the newest file for each bundle key.
                BundleManager.GetInstance().UpdateBundleInfo(path);
                writer.WriteLine("name: " + path);
            }

            writer.Close();

            if (File.Exists(manifest))
            {
                DebugLog("Manifest saved: " + manifest);
            }
            else
            {
                DebugLog("Manifest failed to save: " + manifest);
            }

            // The complete-set flag is set only when every download succeeded; otherwise the
            // player is asked whether to continue.
            if (numberOfFailedDownloads == 0)
            {
                BundleManager.SetCompleteSet();
            }
            else
            {
                WarnPlayerAboutDownloadFailure();
            }
        }
        else
        {
            foreach (string key in local)
            {
                BundleManager.GetInstance().UpdateBundleInfo(key);
            }

            // Failures can only be nonzero here when the player chose to continue after failed
            // downloads, because DownloadCoroutine resets the count at the start of a run. The
            // localization bundle is then not requested.
            if (numberOfFailedDownloads > 0)
            {
                DebugLog("Offline with download failures");
                // Goes on with the shipped localization, as when its bundle is missing.
                FinalizeLocalization(false);
            }
        }

        // With any failures this request is skipped, and the popup answer decides how the flow
        // continues.
        if (numberOfFailedDownloads == 0)
        {
            BundleManager.GetInstance().RequestAsync("localization", "Localization", typeof(TextAsset), LocalizationSuccess, LocalizationFailure);
        }
    }

    private void LocalizationFailure(int id, string bundle, string file, string error)
    {
        Debug.LogError("DownloadManager: CRITICAL: unable to load localization with error " + error);

        FinalizeLocalization(false);
    }

    private void LocalizationSuccess(int id, string bundle, string file, UnityEngine.Object asset)
    {
        TextAsset textAsset = (TextAsset)asset;
        Localization.LoadCSV(textAsset.bytes, false);
        FinalizeLocalization(true);
    }

    /// <summary>
    /// The success argument does not change the outcome: the UI moves forward either way.
    /// </summary>
    private void FinalizeLocalization(bool success)
    {
        UIController.GetInstance().MoveForward(string.Empty);
    }

    /// <summary>
    /// key is the bare file name, without the S3 prefix.
    /// </summary>
    class DownloadRequest
    {
        public string key;
        public int retries;
    }



    private void AmazonCallback(AmazonServiceResult<GetObjectRequest, GetObjectResponse> responseObject)
    {
        string requestKey = responseObject.Request.Key;
        string file = requestKey.Substring(requestKey.LastIndexOf('/') + 1);
        bool success = false;
        
        DownloadRequest req  = null;
        // The loop runs to the end, so if two entries share a name the last one is used.
        for (int i = 0; i < reqs.Count; i++)
        { 
            if (reqs[i].key == file)
            {
                req = reqs[i];
            }
        }
        var response = responseObject.Response;

        
        if (responseObject.Exception == null)
        {
            if (response.ResponseStream != null)
            {
                BinaryReader reader = new BinaryReader(response.ResponseStream);

                // AWS stores the bundles directly
                string path = URLManager.GetCachePathForSystemIO() + file;


                // FileMode.Create replaces any older copy. The body is read in one block of the
                // stream's reported length.
                FileStream fileStream = File.Open(path, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(fileStream);

                int length = (int)response.ResponseStream.Length;
                byte[] data = reader.ReadBytes(length);
                writer.Write(data, 0, length);
                fileStream.Close();
                reader.Close();

                if (File.Exists(path))
                {
                    success = true;
                    local.Add(file);

                    DebugLog("Cache saved: " + path);
                }
                else
                {
                    DebugLog("File Failed to cache: " + path);
                }
            }
        }
        else
        {
            Debug.LogWarning("DownloadManager: unable to download: " + file);
            Debug.Log(responseObject.Exception.ToString());
        }

        if (success == false)
        {
            if (req != null)
            {
                // Up to 3 retries, so a file gets 4 attempts in total before it counts as failed.
                if (req.retries < 3)
                {
                    req.retries++;
                    
                    S3Manager.GetInstance().GetObjectAsync(URLManager.GetBucketName(), requestKey,
                        AmazonCallback, null);
                    DebugLog("Retry " + file + " (" + req.retries + ")");
                    
                }
                else
                {
                    reqs.Remove(req);
                    numberOfFailedDownloads += 1;
                    numberOfPendingDownloads--;
                    numberOfConcurrentDownloads--;
                    currentDownloadIndex++;

                    // If a song failed to download then we don't inform the user about that.. we just
                    // retore the old version

                    string newKey = BundleManager.GetBundleKey(file);

                    foreach(string oldkey in unmodifiedCached)
                    {
                        if(oldkey.StartsWith(newKey))
                        {
                            DebugLog("Could not download new " + file + " so keep local old " + oldkey);
                            deletes.Remove(oldkey);
                            local.Add(oldkey);
                        }
                    }

                    if(numberOfPendingDownloads == 0)
                    {
                        FinalizeDownloads(true);
                    }
                    else
                    {
                        DebugLog("Still " + reqs.Count + " requests pending");
                    }
                }
                
            }
            else
            {
                Debug.LogError("CRITICAL ERROR: can't find request in cached list!(should never happen)");
            }

        }
        else
        {
                // A saved file frees the single download slot and advances the index, which lets
                // DownloadCoroutine request the next file; the last file finalizes the run.
                reqs.Remove(req);
                numberOfPendingDownloads--;
                numberOfConcurrentDownloads--;
                currentDownloadIndex++;

                if (numberOfPendingDownloads == 0)
                {
                    FinalizeDownloads(true);
                    return;
                }
        }
    }

    /// <summary>
    /// A yes answer continues offline with the files already on disk; a no answer clears the
    /// request list and passes "retry" to the UI.
    /// </summary>
    private void ErrorConfirmationCallback(bool value)
    {
        if (value == true)
        {
            FinalizeDownloads(false);
        }
        else
        {
            reqs.Clear();
            UIController.GetInstance().MoveForward("retry");
        }
    }

    private static void DebugLog(string message)
    {
    }

    /// <summary>
    /// Static, so it can run outside a download run. It does nothing when no manifest exists.
    /// </summary>
    public static void DeleteLocalManifest()
    {
        string path = URLManager.GetCachePathForSystemIO() + "_version.txt";
        if(File.Exists(path))
        {
            DebugLog("Delete local manifest " + path);
            File.Delete(path);
        }
    }

    private void WarnPlayerAboutDownloadFailure()
    {
        UIController.GetInstance().LoadPopup("STR_DOWNLOAD_FAILED_TITLE", "STR_DOWNLOAD_FAILED_MESSAGE", "STR_YES", "STR_NO", GenPop.Type.RED, ErrorConfirmationCallback);
    }
}
