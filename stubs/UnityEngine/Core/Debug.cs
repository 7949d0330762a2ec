// Stand-in for UnityEngine.Debug (Unity engine): log lines printed to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + Text(message));
        }

        /// <summary>
        /// An exception thrown by game code that the engine caught (the game goes on).
        /// </summary>
        internal static void LogCaught(Exception e)
        {
            Console.WriteLine("Exception: " + e);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
