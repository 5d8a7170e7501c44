// Stand-in for Unity's WWW: a file:// URL is read at once (bytes, text, assetBundle, or error when
// missing); any other scheme answers an error, as there is no network here.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly string _url;
        AssetBundle _bundle;

        public WWW(string url)
        {
            _url = url;
            bytes = new byte[0];
            if (!url.StartsWith("file://"))
            {
                error = "No network: cannot load " + url;
                return;
            }
            // "file:///" + an absolute path gives four slashes, which Unity reads as one.
            string path = "/" + Uri.UnescapeDataString(url.Substring(7)).TrimStart('/');
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }

        public string url { get { return _url; } }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return new StreamReader(new MemoryStream(bytes)).ReadToEnd(); } }

        public AssetBundle assetBundle
        {
            get
            {
                if (_bundle == null && error == null) _bundle = AssetBundle.FromZip(bytes, Path.GetFileNameWithoutExtension(_url));
                if (_bundle == null) Debug.LogError("The asset bundle '" + _url + "' can't be loaded.");
                return _bundle;
            }
        }

        public void Dispose() { }
    }
}
