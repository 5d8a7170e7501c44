// Stand-ins for Unity's Renderer, Skybox and RenderSettings: nothing is drawn; the material and fog colour are kept.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public class RenderSettings : Object
    {
        public static Color fogColor { get; set; }
    }
}
