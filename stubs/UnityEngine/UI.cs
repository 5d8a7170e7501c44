// Stand-ins for Unity's UI Toggle and InputField (UnityEngine.UI): they keep their value.
namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        public bool isOn { get; set; }
    }

    public class InputField : MonoBehaviour
    {
        public string text { get; set; }
    }
}
