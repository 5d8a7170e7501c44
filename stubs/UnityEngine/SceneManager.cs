// Stand-in for Unity's SceneManagement: scenes are not shipped, so loading one only records it
// (Engine.LoadedScenes, and the active scene for a single-mode load); no objects are loaded.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene _active;

        public static Scene GetActiveScene() { return _active; }

        public static void LoadScene(string sceneName) { Load(sceneName, -1, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { Load(sceneBuildIndex.ToString(), sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Load(sceneName, -1, mode);
            return new AsyncOperation();
        }

        static void Load(string name, int index, LoadSceneMode mode)
        {
            Engine.LoadedScenes.Add(name);
            if (mode == LoadSceneMode.Single)
            {
                _active = new Scene { name = name, buildIndex = index };
            }
        }
    }
}
