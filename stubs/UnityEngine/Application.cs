// Stand-in for Unity's Application: persistentDataPath is the GAME_DATA setting (default ./data),
// read on each access and created when missing; OpenURL records and logs; Quit sets the Engine's
// quit flag; LoadLevel records the scene by its build index as its name.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "./data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isEditor { get { return false; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static void OpenURL(string url)
        {
            Engine.OpenedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }

        public static void Quit() { Engine.QuitRequested = true; }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index.ToString()); }
    }
}
