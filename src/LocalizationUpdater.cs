/*
 * Refreshes the localization table from a Localization.csv object in S3 and keeps a local copy. On
 * success the text is cached and loaded. On any failure the cached copy, if present, is loaded
 * instead. Either way the callback ends with one UIController.MoveForward call.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;

public static class LocalizationUpdater
{
    private const string LocalizationFile = "Localization.csv";

    public static void StartDownloadLocalizationAsync()
    {
        S3Manager.GetInstance().GetObjectAsync(URLManager.GetBucketName(), LocalizationFile, AmazonCallback, null);
    }

    private static void AmazonCallback(AmazonServiceResult<GetObjectRequest, GetObjectResponse> responseObject)
    {
        string contents = null;
        bool success = false;
        var response = responseObject.Response;
        
        if (responseObject.Exception == null)
        {
            if (response.ResponseStream != null)
            {
                using (StreamReader reader = new StreamReader(response.ResponseStream))
                {
                    contents = reader.ReadToEnd();
                }

                // The text is saved before it is loaded, so a later failed fetch can fall back to
                // this copy.
                SaveLocalizationFile(contents);

                byte[] bytes = Encoding.UTF8.GetBytes(contents);
                Localization.LoadCSV(bytes, false);


                UIController.GetInstance().MoveForward(string.Empty);

                success = true;
            }
        }
        else
        {
            success = false;
            // Logs the HTTP status when a response exists, otherwise the exception message.
            Debug.LogErrorFormat("Receieved error {0}", response != null ? response.HttpStatusCode.ToString() : responseObject.Exception.Message);
        }

        // Also reached when the request had no exception but no body either. Without a cached copy
        // nothing is loaded.
        if (success == false)
        {
            string path = URLManager.GetCachePathForSystemIO() + LocalizationFile;

            if (File.Exists(path))
            {
                byte[] data = File.ReadAllBytes(path);

                if (data != null)
                {
                    Localization.LoadCSV(data, false);
                }
            }

            UIController.GetInstance().MoveForward(string.Empty);
        }
    }

    private static void SaveLocalizationFile(string data)
    {
        string path = URLManager.GetCachePathForSystemIO() + LocalizationFile;

        // The existing copy is deleted first; StreamWriter then writes the text with its default
        // UTF-8 encoding.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        using (StreamWriter writer = new StreamWriter(path))
        {
            writer.Write(data);
        }
    }
}
