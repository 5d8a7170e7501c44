// Stand-in for Unity's Debug: each log call prints one line on standard output, prefixed by level.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { System.Console.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { System.Console.WriteLine("[Error] " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        // An exception on one line: type, message and where it was thrown.
        public static void LogException(System.Exception exception)
        {
            System.Console.WriteLine("[Exception] " + exception.GetType().Name + ": " + exception.Message + " " + (exception.StackTrace ?? "").Replace(System.Environment.NewLine, " "));
        }
    }
}
