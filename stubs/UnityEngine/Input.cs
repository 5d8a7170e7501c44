// Stand-in for Unity's Input: buttons pressed and one finger held through the Engine host API,
// seen by the game during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<string> _pressed = new HashSet<string>();
        static HashSet<string> _down = new HashSet<string>();
        internal static bool _held;
        internal static Vector2 _position;
        static bool _wasHeld;
        static Touch _touch;

        public static bool GetButtonDown(string buttonName) { return _down.Contains(buttonName); }

        public static int touchCount { get; private set; }

        public static Touch GetTouch(int index) { return _touch; }

        internal static void BeginFrame()
        {
            _down = new HashSet<string>(_pressed);
            _pressed.Clear();
            Vector2 last = _touch.position;
            touchCount = _held || _wasHeld ? 1 : 0;
            if (_held)
            {
                _touch.phase = !_wasHeld ? TouchPhase.Began : (_position.x != last.x || _position.y != last.y ? TouchPhase.Moved : TouchPhase.Stationary);
                _touch.deltaPosition = _wasHeld ? _position - last : Vector2.zero;
                _touch.position = _position;
            }
            else if (_wasHeld)
            {
                _touch.phase = TouchPhase.Ended;
                _touch.deltaPosition = Vector2.zero;
            }
            _wasHeld = _held;
        }

        internal static void Clear()
        {
            _pressed.Clear();
            _down.Clear();
            _held = _wasHeld = false;
            _touch = new Touch();
            touchCount = 0;
        }
    }
}
