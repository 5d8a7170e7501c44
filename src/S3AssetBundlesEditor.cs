/*
 * Holds a Unity screen for publishing per-platform asset bundles to S3. Awake loads the verbose
 * flag and the iOS and Android version strings from PlayerPrefs and copies them into the UI
 * controls. UI callbacks then update those fields and trigger uploads of bundle folders or
 * platform text files, or downloads of version and manifest objects. Every request goes through
 * S3Manager.GetInstance() against URLManager.GetBucketName(), and results are reported only to the
 * Unity log through the two callbacks. Update writes the fields back to PlayerPrefs each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Amazon.S3.Model;
using Amazon.Runtime;
using System;
using System.IO;

public class S3AssetBundlesEditor : MonoBehaviour
{
    public Toggle oVerbose;
    public InputField oIosVersion;
    public InputField oAndroidVersion;

    private const string DefaultVersion = "0.0.0";
    private const string VerboseKey = "S3AssetBundles.verbose";
    private const string IOSVersionKey = "S3AssetBundles.iosVersion";
    private const string AndroidVersionKey = "S3AssetBundles.androidVersion";

    /// <summary>
    /// Stored as 0 or 1 so it can be saved with PlayerPrefs.SetInt; any value above 0 enables
    /// DebugLog output.
    /// </summary>
    private int verbose;
    private string iosVersion = DefaultVersion;
    private string androidVersion = DefaultVersion;

    /// <summary>
    /// Called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        LoadPreferences();
        // The controls must be assigned in the inspector before Awake runs, since they are read
        // here without null checks.
        oVerbose.isOn = verbose > 0;
        oIosVersion.text = iosVersion;
        oAndroidVersion.text = androidVersion;
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // Preferences are rewritten every frame, so a field change is persisted without an
        // explicit save step.
        SavePreferences();
    }

    #region S3 Methods

    /// <summary>
    /// Uploads to S3 client.
    /// </summary>
    public void UploadToS3(string platform, string version)
    {
        DebugLog("S3 upload started for " + platform + " v" + version);

        // Bundles must sit under a relative folder of the form Bundles/version/platform; if it is
        // missing, nothing is posted and only the start and end messages are logged.
        var folder = "Bundles/" + version + "/" + platform;
        if (Directory.Exists(folder))
        {
            // Only files directly in the folder are returned, not those in subfolders.
            var bundles = Directory.GetFiles(folder);
            foreach (var bundle in bundles)
            {
                // Backslashes are normalised first so that the last '/' marks the file name on
                // every platform; for example Bundles/1.2.0/ios/level1 gives bundlename level1 and
                // key 1.2.0/ios/level1.
                var filename = bundle.Replace('\\', '/');
                var bundlename = filename.Substring(filename.LastIndexOf('/') + 1);
                var bundlekey = version + "/" + platform + "/" + bundlename;
                // One post is issued per file, and success or failure is reported separately
                // through S3UploadCallback.
                S3Manager.GetInstance().PostObject(URLManager.GetBucketName(), bundlekey, filename, S3UploadCallback, null);
                Debug.Log(bundle + " => " + bundlekey);
            }
        }

        DebugLog("S3 upload ended for " + platform + " v" + version);
    }

    public void VersionToS3(string platform)
    {
        DebugLog("S3 version upload started for " + platform);

        // The local file Bundles/ios.txt is stored at the bucket root as ios.txt.
        var filename = "Bundles/" + platform + ".txt";
        var bundlekey = platform + ".txt";
        S3Manager.GetInstance().PostObject(URLManager.GetBucketName(), bundlekey, filename, S3UploadCallback, null);
        Debug.Log(filename + " => " + bundlekey);

        DebugLog("S3 version upload ended for " + platform);
    }

    private void S3UploadCallback(AmazonServiceResult<Amazon.S3.Model.PostObjectRequest, Amazon.S3.Model.PostObjectResponse> responseObject)
    {
        if (responseObject.Exception == null)
        {
            Debug.Log("Post successful for " + responseObject.Request.Key);
        }
        else
        {
            Debug.Log("Post FAILED for " + responseObject.Request.Key + " because " + responseObject.Exception.Message);
        }
    }

    /// <summary>
    /// Downloads S3 client.
    /// </summary>
    private void VersionFromS3(string platform)
    {
        DebugLog("S3 version download started for " + platform);

        S3Manager.GetInstance().GetObjectAsync(URLManager.GetBucketName(), platform + ".txt", S3DownloadCallback, null);

        DebugLog("S3 version download ended for " + platform);
    }
    
    /// <summary>
    /// Downloads S3 client.
    /// </summary>
    private void DownloadFromS3(string platform, string version)
    {
        DebugLog("S3 manifest download started for " + platform);

        // The manifest key mirrors the upload layout, for example 1.2.0/android/android.manifest.
        var key = version + "/" + platform + "/" + platform + ".manifest";
        S3Manager.GetInstance().GetObjectAsync(URLManager.GetBucketName(), key, S3DownloadCallback, null);

        DebugLog("S3 manifest download ended for " + platform);
    }

    private void S3DownloadCallback(AmazonServiceResult<Amazon.S3.Model.GetObjectRequest, Amazon.S3.Model.GetObjectResponse> responseObject)
    {
        if (responseObject.Exception == null)
        {
            Debug.Log("Get successful for " + responseObject.Request.Key);
            // The whole body is read as text and only logged; nothing is kept or parsed.
            if (responseObject.Response.ResponseStream != null)
            {
                string responseBody;
                using (StreamReader reader = new StreamReader(responseObject.Response.ResponseStream))
                {
                    responseBody = reader.ReadToEnd();
                }
                Debug.Log(responseBody);
            }
        }
        else
        {
            Debug.Log("Get FAILED for " + responseObject.Request.Key + " because " + responseObject.Exception.Message);
        }
    }

    #endregion

    private void DebugLog(string message)
    {
        if (verbose > 0)
        {
            Debug.Log(message);
        }
    }

    #region Callbacks

    /// <summary>
    /// Sets the verbose setting.
    /// </summary>
    public void SetVerbose(bool v)
    {
        // The state is taken from the toggle itself rather than from the passed value.
        if (oVerbose.isOn == true)
        {
            verbose = 1;
        }
        else
        {
            verbose = 0;
        }
    }

    /// <summary>
    /// Like SetAndroid, this copies the input field's text and ignores its argument.
    /// </summary>
    public void SetIOS(string v)
    {
        iosVersion = oIosVersion.text;
    }

    public void SetAndroid(string v)
    {
        androidVersion = oAndroidVersion.text;
    }

    public void UploadIOS()
    {
        UploadToS3("ios", iosVersion);
    }

    public void UploadAndroid()
    {
        UploadToS3("android", androidVersion);
    }

    public void DeleteIOS()
    {
    }

    public void DeleteAndroid()
    {
    }

	public void UploadManifestIOS()
	{
		VersionToS3("ios");
	}

	public void UploadManifestAndroid()
	{
		VersionToS3("android");
	}

	public void DownloadVersionIOS()
	{
		VersionFromS3("ios");
	}

	public void DownloadVersionAndroid()
	{
		VersionFromS3("android");
	}

    public void DownloadManifestIOS()
    {
        DownloadFromS3("ios", iosVersion);
    }

    public void DownloadManifestAndroid()
    {
        DownloadFromS3("android", androidVersion);
    }

    #endregion

    private void LoadPreferences()
    {
        verbose = PlayerPrefs.GetInt(VerboseKey, 0);
        // If no value has been saved yet, 0.0.0 is used.
        iosVersion = PlayerPrefs.GetString(IOSVersionKey, DefaultVersion);
        androidVersion = PlayerPrefs.GetString(AndroidVersionKey, DefaultVersion);
    }

    private void SavePreferences()
    {
        PlayerPrefs.SetInt(VerboseKey, verbose);
        PlayerPrefs.SetString(IOSVersionKey, iosVersion);
        PlayerPrefs.SetString(AndroidVersionKey, androidVersion);
    }
}
