// Stand-ins for Unity's Texture, Texture2D and RenderTexture: no pixels, only a name (blank placeholders) or a size.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(string name) { this.name = name; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
        }
    }
}
