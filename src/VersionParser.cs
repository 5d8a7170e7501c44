/*
 * Builds two asset lists from version manifests. StartDownloadAndParseAsync starts a coroutine
 * that first parses the cached _version.txt from local storage into CachedDownloads. It then asks
 * S3Manager for the platform manifest in the bucket and finishes at once, without waiting. When S3
 * answers, AmazonCallback parses the manifest into PendingDownloads and advances the UI whether or
 * not the fetch worked. Both lists are rebuilt on each start and stay null after
 * ReleaseDownloadLists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
using Amazon.CognitoIdentity;

/**
 * VersionParser checks the manifest file to determine updated assets
 * ..between the CDN manifest and the cached manifest.
 **/
public class VersionParser : MonoBehaviour
{
    List<string> _cachedDownloads;
    public List<string> CachedDownloads { get{return _cachedDownloads;} }

    List<string> _pendingDownloads;
    public List<string> PendingDownloads { get{return _pendingDownloads;} }

	void Start()
    {
    }

    public void StartDownloadAndParseAsync()
    {
        // StartCoroutine needs this component to be active; the work after the S3 request
        // continues in AmazonCallback.
        StartCoroutine(DownloadAndParseCoroutine());
	}

    IEnumerator DownloadAndParseCoroutine()
	{
        // The lists are recreated here, so the properties return null before the first start and
        // after ReleaseDownloadLists.
        _cachedDownloads = new List<string>();
        _pendingDownloads = new List<string>();

        // FIRST: download cached version file from disk
        string cachedVersionPath = URLManager.GetCachePathForSystemIO() + "_version.txt";
        // With no cached file, CachedDownloads stays empty.
        if ( File.Exists(cachedVersionPath) )
        {
            string versionText = null;
            {
                DebugLog("Downloading version.txt (CACHED)");
                using ( StreamReader inStream = new StreamReader( cachedVersionPath ) )
                    versionText = inStream.ReadToEnd();
            }
            {
                DebugLog("Parsing version.txt (CACHED)");
                Parse(versionText,ref _cachedDownloads);
            }
        }

        // NEXT: download the version manifest file from the cdn
        string versionManifestUrl = URLManager.GetAssetURLForAWS() + URLManager.GetVersionFile(); // choose platform specific
        DebugLog("Downloading version manifest (CDN) at " + versionManifestUrl);

        // The S3 key is the asset prefix plus the manifest name; S3Manager's Start must already
        // have created its client.
        S3Manager.GetInstance().GetObjectAsync(URLManager.GetBucketName(), versionManifestUrl, AmazonCallback);

		// Ends straight away, because the result is delivered to AmazonCallback and not awaited
		// here.
		yield break;
	}

    void AmazonCallback(AmazonServiceResult<GetObjectRequest, GetObjectResponse> responseObject)
    {
        string versionText = null;
        bool success = false;
        GetObjectResponse response = responseObject.Response;

        DebugLog("AmazonCallback");

        if ( responseObject.Exception == null )
        {
            DebugLog("responseObject.Exception null");

            if ( response.ResponseStream != null )
            {
                DebugLog("response.ResponseStream not null");

                // Reading the stream to the end inside a using disposes the reader once the
                // manifest text is read.
                using ( StreamReader inStream = new StreamReader( response.ResponseStream ) )
                    versionText = inStream.ReadToEnd();

                DebugLog("Parsing version.txt (CDN) v"+ConfigParser.GetInstance().BundleVersion);
                DebugLog(versionText);
                Parse(versionText,ref _pendingDownloads);

                success = true;
            }
            else
            {
                DebugLog("response.ResponseStream null");
            }
        }
        else
        {
            success = false;

            DebugLog("AmazonCallback error");

            DebugLog(responseObject.Exception.Message+" "+responseObject.Request.BucketName+" "+responseObject.Request.Key);
        }

        // Both branches advance the UI the same way; on failure only the cached list is filled.
        if ( !success )
        {
            DebugLog("Amazon Callback not successful");
            // use cached versions
            UIController.GetInstance().MoveForward(string.Empty);
        }
        else
        {
            DebugLog("Amazon Callback successful");
            UIController.GetInstance().MoveForward(string.Empty);
        }
    }

    /// <summary>
    /// A confirmed error moves the UI forward as normal; a declined one moves it forward with
    /// "retry".
    /// </summary>
    void ErrorConfirmationCallback(bool value)
    {
        if ( value == true ) UIController.GetInstance().MoveForward(string.Empty);
        else RetryCallback(true);
    }

    void RetryCallback(bool value)
    {
        UIController.GetInstance().MoveForward("retry");
    }

    private void Parse(string text, ref List<string> list)
    {
        DebugLog("Parse version file");

        // Everything is lowercased first, so the "name: " prefix and the resolution suffix match
        // in any case.
        string lowerCase = text.ToLower();
        string[] lines = lowerCase.Split('\n');

        foreach ( string line in lines )
        {
            string expression = line;
            if ( expression == null ) continue;

            // preprocess
            expression = expression.Trim();
            expression = expression.TrimEnd('\r');

            // ignore comments and empty lines
            if ( expression == string.Empty ) continue;
            // Lines starting with any of these symbols are skipped as comments or markers.
            if ( expression[0] == '#' ) // pound sign
                continue;
            if ( expression[0] == '~' ) // tilde
                continue;
            if ( expression[0] == '!' ) // bang
                continue;
            if ( expression[0] == '@' ) // @ sign
                continue;
            if ( expression[0] == '$' ) // money
                continue;
            if ( expression[0] == '%' ) // percent sign
                continue;
            if ( expression[0] == '^' ) // carat sign
                continue;
            if ( expression[0] == '&' ) // ampersand
                continue;
            if ( expression[0] == '*' ) // star
                continue;
            if ( expression[0] == '-' ) // hyphen
                continue;
            if ( expression[0] == '+' ) // plus
                continue;

            // archive files
            if ( !expression.StartsWith( "name: " ) )
                continue;
            // Drops the six characters of "name: ", so "Name: Levels.HD" becomes "levels.hd".
            expression = expression.Substring(6);

            // ignore resolutions that don't fit the Device resolution
            if ( expression.Contains(".") && !expression.EndsWith("." + Device.Resolution.ToLower()) )
                continue;

            DebugLog("Found asset "+expression);
            // Duplicate names are not filtered, so a repeated manifest line adds a second entry.
            list.Add(expression);
        }
    }

    public void ReleaseDownloadLists()
    {
        _pendingDownloads = null;
        _cachedDownloads = null;
    }

    private void DebugLog(string message)
    {
    }
}
