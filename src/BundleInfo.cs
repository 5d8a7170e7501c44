using UnityEngine;

/// <summary>
/// One cached bundle file known to BundleManager: its file name, the loaded bundle, whether it is
/// being loaded, and how many requests hold it.
/// </summary>
public class BundleInfo
{
    public string Filename;
    public AssetBundle bundle = null;
    public bool downloading = false;

    private int _refCount = 0;

    public BundleInfo(string filename)
    {
        Filename = filename;
    }

    public int RefCount
    {
        get { return _refCount; }
    }

    /// <summary>
    /// A newer file of the same bundle key replaces the old one; the next load reads the new file.
    /// </summary>
    public void Overwrite(string filename)
    {
        Filename = filename;
    }

    public void IncrementRefCount()
    {
        _refCount++;
    }

    public void DecrementRefCount()
    {
        _refCount--;
    }

    /// <summary>
    /// Bundles are read from the download cache, where DownloadManager saves them under their file
    /// name.
    /// </summary>
    public string GetFullURL()
    {
        return URLManager.GetCacheURLForWWW() + Filename;
    }
}
