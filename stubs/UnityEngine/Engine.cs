// The stand-in engine's host API (not part of Unity): the example and the tests drive frames,
// input and the on-screen keyboard through it, and reset everything between tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<Object> _pendingDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo[]> _methods = new Dictionary<string, MethodInfo[]>();

        // Set by Application.Quit().
        public static bool QuitRequested { get; internal set; }

        // Every URL given to Application.OpenURL, and every scene load asked for, in order.
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static List<string> LoadedScenes { get; } = new List<string>();

        // Run at the end of Reset, for other stand-ins to clear their own static state.
        public static event Action OnReset;

        // Set by the host: no scene ships, so at the end of the frame in which SceneManager.LoadScene
        // asked for a scene, this gets its name and builds what the scene holds.
        public static Action<string> SceneLoader;
        internal static string _sceneToLoad;

        // Runs one frame: Start for new components, Update, coroutines, LateUpdate, then the
        // Destroy calls of the frame take effect.
        public static void Tick(float seconds = 1f / 30f)
        {
            Time.Advance(seconds);
            Input.BeginFrame();
            Behaviour[] all = Live();
            foreach (Behaviour b in all) StartIfNeeded(b);
            foreach (Behaviour b in all) { if (StartIfNeeded(b)) Call(b, "Update"); }
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.Ready() && !co._owner._destroyed && co._owner.gameObject.activeInHierarchy) co.Step();
            }
            foreach (Behaviour b in all) { if (b._started && Alive(b)) Call(b, "LateUpdate"); }
            while (_pendingDestroy.Count > 0)
            {
                Object o = _pendingDestroy[0];
                _pendingDestroy.RemoveAt(0);
                Object.DestroyImmediate(o);
            }
            string scene = _sceneToLoad;
            _sceneToLoad = null;
            if (scene != null && SceneLoader != null) SceneLoader(scene);
        }

        // Makes Input.GetButtonDown(button) true during the next frame.
        public static void Press(string button) { Input._pressed.Add(button); }

        // Holds one finger at position, or lifts it.
        public static void Touch(Vector2 position) { Input._held = true; Input._position = position; }
        public static void Release() { Input._held = false; }

        // Finishes the open on-screen keyboard with this text.
        public static void Type(string text) { TouchScreenKeyboard.Finish(text); }

        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }

        // Sends a message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every active object.
        public static void SendToAll(string message, object arg = null)
        {
            foreach (GameObject go in _objects.ToArray()) go.SendMessage(message, arg);
        }

        // Destroys every object at once, for a host that loads a scene in place of the running one.
        public static void DestroyAll()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.transform.parent == null) go.DestroyNow();
            }
            _objects.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
        }

        // Destroys every object and clears time, input, scenes, loaded bundles and the quit flag.
        public static void Reset()
        {
            DestroyAll();
            _sceneToLoad = null;
            QuitRequested = false;
            OpenedUrls.Clear();
            LoadedScenes.Clear();
            Time.Clear();
            Input.Clear();
            TouchScreenKeyboard.Finish(null);
            Screen.width = 1280;
            Screen.height = 720;
            SceneManagement.SceneManager._active = new SceneManagement.Scene();
            Resources._cache.Clear();
            AssetBundle._loaded.Clear();
            PlayerPrefs._loadedFrom = null;
            if (OnReset != null) OnReset();
        }

        static Behaviour[] Live()
        {
            return _objects.Where(g => g.activeInHierarchy).SelectMany(g => g._components).OfType<MonoBehaviour>().ToArray();
        }

        static bool Alive(Behaviour b) { return !b._destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static bool StartIfNeeded(Behaviour b)
        {
            if (!Alive(b)) return false;
            if (!b._started && (_pendingDestroy.Contains(b) || _pendingDestroy.Contains(b.gameObject))) return false;
            if (!b._started)
            {
                b._started = true;
                Call(b, "Start");
            }
            return true;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._owner == owner)
                {
                    co._done = true;
                    _coroutines.Remove(co);
                }
            }
        }

        // Calls the method of that name on a MonoBehaviour, found on its runtime type or a base type at
        // any access level (the most derived declaration; overrides dispatch virtually). A method with
        // one parameter gets arg. An IEnumerator result is started as a coroutine. Exceptions are logged.
        internal static object Call(Component c, string name, object arg = null)
        {
            if (name == "Reset" || !(c is MonoBehaviour)) return null;
            MethodInfo[] all = Methods(c.GetType(), name);
            MethodInfo one = all.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
            MethodInfo none = all.FirstOrDefault(x => x.GetParameters().Length == 0);
            MethodInfo m = arg == null ? none ?? one : one ?? none;
            if (m == null) return null;
            object result = null;
            try
            {
                result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new object[] { arg } : null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            if (result is System.Collections.IEnumerator && (name == "Start" || name == "Awake" || name == "OnEnable"))
            {
                return ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)result);
            }
            return result;
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo[] found;
            if (_methods.TryGetValue(key, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                }
            }
            _methods[key] = found = list.ToArray();
            return found;
        }
    }
}
