// Stand-in for Unity's Resources: loads from <program folder>/Resources. A .json/.txt/.csv/.bytes
// file gives a TextAsset, a .prefab file a prefab GameObject (kept, so each path gives the same
// asset); textures, audio clips and materials are blank placeholders named after the path (no art
// ships). A missing text or prefab gives null.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> _cache = new Dictionary<string, GameObject>();
        static readonly string[] TextExtensions = { ".json", ".txt", ".csv", ".bytes" };

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string file = Path.Combine(Root, path);
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                GameObject prefab;
                if (_cache.TryGetValue(path, out prefab)) return prefab;
                if (File.Exists(file + ".prefab"))
                {
                    return _cache[path] = Prefab.Build(JObject.Parse(File.ReadAllText(file + ".prefab")), true, Path.GetFileName(path));
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in TextExtensions)
                {
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext), Path.GetFileName(path));
                }
            }
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset)) return null;
            return (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, path);
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    // Stand-in for Unity's TextAsset: the bytes of a text or binary file, and its text.
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        internal TextAsset(byte[] bytes, string name)
        {
            _bytes = bytes;
            this.name = name;
        }

        public byte[] bytes { get { return _bytes; } }
        public string text { get { return new StreamReader(new MemoryStream(_bytes)).ReadToEnd(); } }
    }
}
