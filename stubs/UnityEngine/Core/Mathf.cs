// Stand-in for UnityEngine.Mathf (Unity engine): the float maths the game uses.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        /// <summary>
        /// Halves go to the even number (2.5 -> 2, 3.5 -> 4).
        /// </summary>
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f, MidpointRounding.ToEven);
        }

        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }
    }
}
