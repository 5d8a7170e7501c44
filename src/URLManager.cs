/*
 * Static helpers for S3 keys and local cache locations. Assets live under
 * "BundleVersion/PlatformName/" in the bucket, and the cache lives under persistentDataPath.
 * CheckForError reports whether a WWW download failed.
 */
using UnityEngine;

/**
 * URLManager handles URLs.
 */
public class URLManager
{
    public static string GetBucketName()
    {
        return "doomwheel";
    }
    public static string GetConfigURLForAWS()
    {
        return "/";
    }
    public static string GetAssetURLForAWS()
    {
        // Example: BundleVersion "3" on platform "Android" gives "3/Android/".
        return ConfigParser.GetInstance().BundleVersion+"/"+Device.PlatformName+"/";
    }
    public static string GetCacheURLForWWW()
    {
        return "file:///" + GetCachePathForSystemIO();
    }
    public static string GetCachePathForSystemIO()
    {
        return Application.persistentDataPath + "/";
    }
    /// <summary>
    /// Returns true on failure, meaning a null WWW or a non-null error string, and logs the url;
    /// returns false when the download is usable.
    /// </summary>
    public static bool CheckForError(WWW www, string url)
    {
        if ( www == null )
        {
            Debug.LogError("Unable to download "+url+" - www returned is null");
            return true;
        }

        if ( www.error != null )
        {
            Debug.LogError("Unable to download "+url+" - error: "+www.error);
            return true;
        }

        return false;
    }
    public static string GetVersionFile()
    {
        return "android.manifest";
    }
    public static string GetAWSAccessKey()
    {
        return "";
    }
    public static string GetAWSSecretKey()
    {
        return "";
    }
}
