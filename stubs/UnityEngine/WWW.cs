// Stand-in for Unity's WWW: a file:// URL is read at once (its assetBundle, or an error when
// missing); any other scheme answers an error, as there is no network here.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly string _url;
        byte[] _bytes = new byte[0];
        AssetBundle _bundle;

        public WWW(string url)
        {
            _url = url;
            if (!url.StartsWith("file://"))
            {
                error = "No network: cannot load " + url;
                return;
            }
            // "file:///" + an absolute path gives four slashes, which Unity reads as one.
            string path = "/" + Uri.UnescapeDataString(url.Substring(7)).TrimStart('/');
            if (File.Exists(path)) _bytes = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }

        public string error { get; private set; }

        public AssetBundle assetBundle
        {
            get
            {
                if (_bundle == null && error == null) _bundle = AssetBundle.FromZip(_bytes, Path.GetFileNameWithoutExtension(_url));
                if (_bundle == null) Debug.LogError("The asset bundle '" + _url + "' can't be loaded.");
                return _bundle;
            }
        }

        public void Dispose() { }
    }
}
