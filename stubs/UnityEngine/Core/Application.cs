// Stand-in for UnityEngine.Application (Unity engine): app facts the host may set, and the calls that leave the app.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Where PlayerPrefs.json lives; the host sets it.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        public static string version { get; set; } = "1.0.0";

        public static string productName { get; set; } = "Game";

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>
        /// Frames per second for EngineHost.Run; 0 or less means 60.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// No browser here: prints the URL.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>
        /// EngineHost.Run stops after this frame and sends OnApplicationQuit.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }
}
