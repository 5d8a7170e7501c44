// Stand-in for Unity's AssetBundle: a zip archive, one entry an asset; "<name>.prefab" gives a prefab
// GameObject, any other entry a TextAsset. Assets are found by name without extension, ignoring case.
// Requests finish at once. As in Unity, a bundle file still loaded can't be loaded again until Unload,
// which also makes the bundle equal null.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<Object> _assets = new List<Object>();
        internal static readonly HashSet<string> _loaded = new HashSet<string>();

        internal static AssetBundle FromZip(byte[] bytes, string name)
        {
            if (_loaded.Contains(name)) return null;
            AssetBundle bundle = new AssetBundle();
            bundle.name = name;
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes)))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.Length > 0))
                    {
                        MemoryStream data = new MemoryStream();
                        using (Stream s = entry.Open()) s.CopyTo(data);
                        string assetName = Path.GetFileNameWithoutExtension(entry.Name);
                        bundle._assets.Add(entry.Name.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)
                            ? (Object)Prefab.Build(JObject.Parse(Encoding.UTF8.GetString(data.ToArray())), true, assetName)
                            : new TextAsset(data.ToArray(), assetName));
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            _loaded.Add(name);
            return bundle;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = _assets.FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(a)) };
        }

        public AssetBundleRequest LoadAllAssetsAsync() { return new AssetBundleRequest { asset = _assets.FirstOrDefault() }; }

        public void Unload(bool unloadAllLoadedObjects)
        {
            _loaded.Remove(name);
            _destroyed = true;
        }
    }
}
