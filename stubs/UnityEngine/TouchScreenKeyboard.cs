// Stand-in for Unity's TouchScreenKeyboard: Open shows a keyboard holding the given text; the host's
// Engine.Type(text) finishes the open one with that text.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard _open;

        public string text { get; private set; }
        public bool done { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            _open = new TouchScreenKeyboard { text = text };
            return _open;
        }

        internal static void Finish(string text)
        {
            if (_open != null && text != null)
            {
                _open.text = text;
                _open.done = true;
            }
            _open = null;
        }
    }
}
