// Stand-in for Unity's SystemInfo: the device model is the host's operating system description
// (the program runs on no phone).
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return RuntimeInformation.OSDescription; } }
    }
}
