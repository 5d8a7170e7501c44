// Stand-in for Unity's Input: buttons pressed and one finger held through the Engine host API,
// seen by the game during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<string> _pressed = new HashSet<string>();
        static HashSet<string> _down = new HashSet<string>();
        internal static bool _held;
        internal static Vector2 _position;
        static Touch _touch;

        public static bool GetButtonDown(string buttonName) { return _down.Contains(buttonName); }

        public static int touchCount { get; private set; }

        public static Touch GetTouch(int index) { return _touch; }

        internal static void BeginFrame()
        {
            _down = new HashSet<string>(_pressed);
            _pressed.Clear();
            touchCount = _held ? 1 : 0;
            _touch.position = _position;
        }

        internal static void Clear()
        {
            _pressed.Clear();
            _down.Clear();
            _held = false;
            _position = Vector2.zero;
            touchCount = 0;
        }
    }
}
