/*
 * Fetches a per-platform configuration text from S3 and derives from it the asset version to
 * download and three flags: offline, blacklist and new version. StartDownloadAndParseAsync sends
 * the request. S3Callback reads the body and passes it to Parse, which scans it line by line.
 * SaveDefaultAndContinue then stores the version in PlayerPrefs, clears the pending state and
 * calls UIController.MoveForward, on failure as well as success. Until then each property still
 * returns its field but logs an error through Check.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
using System.Text.RegularExpressions;

public class ConfigParser : MonoBehaviour
{
    private static ConfigParser _instance;
    /// <summary>
    /// Starts from the value stored in PlayerPrefs and is replaced only by a "version" or "~1.1.2"
    /// line.
    /// </summary>
    private string _version;
    private bool _blacklist;
    private bool _newVersion;

    [Tooltip("Override the version of the assets to download for the game. Leave blank for no override. BRAVARIA only")]
    public string VersionOverride = string.Empty;

    private const string VersionKey = "ConfigVersion";

    /// <summary>
    /// Starts true and stays true when the download fails or the file has no recognised line.
    /// </summary>
    private bool _offline = true;

    /// <summary>
    /// Static, so every instance shares it, and the first instance to finish its callback clears it
    /// for all of them.
    /// </summary>
    private static bool _pending = true;

    protected ConfigParser() { }

    public string BundleVersion
    {
        get
        {
            Check();
            return _version;
        }
    }

    public bool Offline
    {
        get
        {
            Check();
            return _offline;
        }
    }

    public bool Blacklist
    {
        get
        {
            Check();
            return _blacklist;
        }
    }

    public bool NewVersion
    {
        get
        {
            Check();
            return _newVersion;
        }
    }

    public static ConfigParser GetInstance()
    {
        return _instance;
    }

    protected void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        _instance = this;
    }

    private void Start()
    {
        LoadDefaults();
        // Writes the key "1.1.2" on the first Start where it is missing; later runs leave it
        // unchanged.
        if (PlayerPrefs.HasKey("1.1.2") == false)
        {
            PlayerPrefs.SetInt("1.1.2", 1);
        }
    }

    private void LoadDefaults()
    {
        _version = PlayerPrefs.GetString(VersionKey, null);
    }

    private void SaveDefaults()
    {
        PlayerPrefs.SetString(VersionKey, _version);
    }

    /// <summary>
    /// Logs an error but blocks nothing: the caller still gets the current field, which may be the
    /// stored default.
    /// </summary>
    private static void Check()
    {
        if (_pending == true)
        {
            Debug.LogError("ConfigParse: using a configuration before retrieving the value!\nRework your code: you are relying on an uninitialized configuration.");
        }
    }

    public void StartDownloadAndParseAsync()
    {
        StartCoroutine(DownloadAndParseCoroutine());
    }

    /// <summary>
    /// Only starts the S3 request and ends; the result arrives later in S3Callback, not in this
    /// coroutine.
    /// </summary>
    private IEnumerator DownloadAndParseCoroutine()
    {
        DebugLog("DownloadAndParseCoroutine");

        // Requests "<platform name>.txt" from the bucket that URLManager names.
        S3Manager.GetInstance().GetObjectAsync(URLManager.GetBucketName(), Device.PlatformName + ".txt", S3Callback, null);

        yield break;
    }

    private void S3Callback(AmazonServiceResult<GetObjectRequest, GetObjectResponse> responseObject)
    {
        DebugLog("S3Callback");
        string contents = null;
        bool success = false;
        var response = responseObject.Response;
        DebugLog("S3Callback 2");

        if (responseObject.Exception == null)
        {
            DebugLog("responseObject.Exception null");
            if (response.ResponseStream != null)
            {
                DebugLog("response.ResponseStream not null");
                using (StreamReader reader = new StreamReader(response.ResponseStream))
                {
                    contents = reader.ReadToEnd();
                }

                // These are the defaults for a fetched file before parsing: online, blacklisted
                // and no new version. Parse lifts the blacklist on a "+1.1.2" or "$1.1.2" line,
                // and reverts all three to the offline defaults when no line is recognised.
                _offline = false;
                _blacklist = true;
                _newVersion = false;

                

                Parse(contents);

                SaveDefaultAndContinue();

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
            DebugLog(responseObject.Exception.Message);
        }

        // Every outcome ends in exactly one SaveDefaultAndContinue, so the UI moves forward
        // whether or not the file was read. On failure the previous _version is stored again.
        if (success == false)
        {
            DebugLog("Amazon Callback not successful");
            SaveDefaultAndContinue();
            return;
        }
        else
        {
            DebugLog("Amazon Callback successful");
        }
    }

    private void SaveDefaultAndContinue()
    {
        SaveDefaults();
        // Clearing the flag here is what stops Check from logging on later reads.
        _pending = false;
        DebugLog("SaveDefaultAndContinue");
        UIController.GetInstance().MoveForward(string.Empty);
    }

    /// <summary>
    /// The whole text is lowercased first, so tags and values compare in lower case. Keys must have
    /// no spaces around '=': "version = 2" does not match "version".
    /// </summary>
    private void Parse(string text)
    {
        bool found = false;
        string maxVersion = "1.1.2";

        string[] lines = text.ToLower().Split('\n');

        foreach (var rawLine in lines)
        {
            string line = rawLine;
            if (null == line)
            {
                continue;
            }
            Debug.Log(line);
            line = rawLine.Trim();
            line = line.TrimEnd('\r');

            // Blank line
            if (line == string.Empty)
            {
                continue;
            }

            // Comment
            if (line[0] == '#')
            {
                continue;
            }

            // Test
            if (line[0] == '!')
            {
                continue;
            }

            // Mass download
            if (line[0] == '@')
            {
                continue;
            }

            // Legacy
            if (line[0] == '%')
            {
                continue;
            }

            // Legacy
            if (line[0] == '^')
            {
                continue;
            }

            // Feature Gating
            if (line[0] == '&')
            {
                continue;
            }

            // Feature Gating
            if (line[0] == '*')
            {
                continue;
            }

            // Not supported
            if (line[0] == '-')
            {
                continue;
            }

            string[] tokens = line.Split('=');

            if (tokens[0] == "+1.1.2" || tokens[0] == "$1.1.2")
            {
                // The cart has to have this tag to kill this config file!
                _blacklist = false;
                found = true;
            }

            // replacement for $ name format.. but doesn't exclude legacy associated clients
            if (tokens[0][0] == '+')
            {
                // CompareVersions(cart, maxVersion) is -1 when cart is higher, so maxVersion keeps
                // the highest tag seen. "+1.2.0" replaces "1.1.2", while "+1.0.0" and "+1.1.2"
                // leave it as it is.
                string cart = tokens[0].Remove(0, 1);
                if (CompareVersions(cart, maxVersion) == -1)
                {
                	maxVersion = cart;
            	}
                found = true;
            }

            // Add newer version check
            if (maxVersion != "1.1.2")
            {
                // Checked after every line, so once a higher tag appears _newVersion stays true
                // for the rest of the file.
                _newVersion = true;
            }

            // Lines without '=' count only through the tag checks above.
            if (tokens.Length < 2)
            {
                continue;
            }

            // Legacy
            if (tokens[0] == "version")
            {
                found = true;
                // The value keeps the lower case applied to the whole text. When several lines set
                // it, the last one wins.
                _version = tokens[1];
            }
                        
            if (tokens[0] == "~1.1.2")
            {
                found = true;
                _version = tokens[1];
            }
        }

        // A file with no recognised line is treated like a failed download: offline, not
        // blacklisted and no new version, with _version left as it was.
        if (found == false)
        {
            _offline = true;
            _blacklist = false;
            _newVersion = false;
        }
    }

    /// <summary>
    /// These helpers return defaultValue when token does not parse. float.TryParse follows the
    /// current culture's decimal separator.
    /// </summary>
    private bool TryParseBool(string token, bool defaultValue)
    {
        bool result = false;
        bool success = bool.TryParse(token, out result);
        if (success == true)
        {
            return result;
        }
        return defaultValue;
    }

    private int TryParseInt(string token, int defaultValue)
    {
        int result = 0;
        bool success = int.TryParse(token, out result);
        if (success == true)
        {
            return result;
        }
        return defaultValue;
    }

    private float TryParseFloat(string token, float defaultValue)
    {
        float result = 0.0f;
        bool success = float.TryParse(token, out result);
        if (success == true)
        {
            return result;
        }
        return defaultValue;
    }

    private void ParseTests(string[] tokens)
    {
        
    }


    

    private void PrintTestSuccess(string test)
    {
        Debug.Log("ConfigParser: test successful: " + test);
    }

    private static void DebugLog(string message)
    {
    }


    // compares two string represented as version.  It excludes any information before the version in the text
    // returns the compare enumeration type
    public static int CompareVersions(string va, string vb)
    {
		int compareResult = 0;

		// No V or X allowed
		string versionA = GetNumbers(va);
		string versionB = GetNumbers(vb);

		System.Version aVersion1 = new System.Version(versionA);
		System.Version aVersion2 = new System.Version(versionB);
		compareResult = aVersion2.CompareTo(aVersion1);

		return compareResult;
    }

    static string GetNumbers(string input)
    {
    	// Keeps only digits and dots: "v1.2b" becomes "1.2".
    	return Regex.Replace(input, "[^.0-9]", string.Empty);
    }
}
