// Stand-in for UnityEngine.Advertisements (Unity Ads): every ad shown finishes at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }

        /// <summary>
        /// Nothing is shown: the placement's callback gets Finished at once.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Unity Ads: shown " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(ShowResult.Finished);
            }
        }
    }
}
