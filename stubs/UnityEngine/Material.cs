// Stand-ins for Unity's Material and Shader: nothing is drawn; material properties and shader globals keep the values set.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Material, this keeps the values that are set but has no GetFloat or
    /// GetTexture to read them back.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material(string name) { this.name = name; }

        public void SetFloat(string name, float value) { _floats[name] = value; }

        public void SetTexture(string name, Texture value) { _textures[name] = value; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private static readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        static Shader() { Engine.OnReset += () => { _floats.Clear(); _colors.Clear(); }; }

        public static void SetGlobalFloat(string name, float value) { _floats[name] = value; }

        public static void SetGlobalColor(string name, Color value) { _colors[name] = value; }
        public static Color GetGlobalColor(string name) { Color c; return _colors.TryGetValue(name, out c) ? c : default(Color); }
    }
}
