// Stand-in for Unity's Screen: the display size, 1280x720 unless the host sets another
// (Engine.SetScreenSize).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }
}
