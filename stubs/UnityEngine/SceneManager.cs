// Stand-in for Unity's SceneManagement: scenes are not shipped, so loading one only records it
// (Engine.LoadedScenes, and the active scene for LoadScene; an additive async load keeps the active
// scene); no objects are loaded, but LoadScene hands the name to the host's Engine.SceneLoader.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene _active;

        public static Scene GetActiveScene() { return _active; }

        public static void LoadScene(string sceneName)
        {
            Engine.LoadedScenes.Add(sceneName);
            Engine._sceneToLoad = sceneName;
            _active = new Scene { name = sceneName };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Engine.LoadedScenes.Add(sceneName);
            return new AsyncOperation();
        }
    }
}
