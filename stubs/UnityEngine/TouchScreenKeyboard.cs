// Stand-in for Unity's TouchScreenKeyboard: Open shows a keyboard holding the given text; the host's
// Engine.Type(text) finishes the open one with that text.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled, LostFocus }

        static TouchScreenKeyboard _open;

        public string text { get; set; }
        public Status status { get; private set; }
        public bool done { get { return status == Status.Done; } }
        public bool wasCanceled { get { return status == Status.Canceled; } }

        public bool active
        {
            get { return status == Status.Visible; }
            set { if (!value && status == Status.Visible) status = Status.Canceled; }
        }

        public static bool isSupported { get { return true; } }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            _open = new TouchScreenKeyboard { text = text };
            return _open;
        }

        internal static void Finish(string text)
        {
            if (_open != null && text != null && _open.status == Status.Visible)
            {
                _open.text = text;
                _open.status = Status.Done;
            }
            _open = null;
        }
    }
}
