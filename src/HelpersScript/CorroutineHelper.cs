/*
 * Turns FPSCounter's current frame rate into a frame count: fps / times by default, fps × times
 * when InSeconds is true (60 fps with times 2 gives 30 or 120); results below 1 become 2.
 */
using UnityEngine;

namespace HelpersScript
{
    public class CorroutineHelper
    {
        public static int Skiper(float times = 1.0f, bool InSeconds = false)
        {
            int TempSkipToInt = 2;
            int fpsInt = FPSCounter.currentFps;

            if (InSeconds == false)
            {
                TempSkipToInt = Mathf.RoundToInt(fpsInt / times);
            }

            if (InSeconds == true)
            {
                TempSkipToInt = Mathf.RoundToInt(fpsInt * times);
            }

            if (TempSkipToInt < 1)
            {
                TempSkipToInt = 2;
            }

            return TempSkipToInt;
        }
    }
}
