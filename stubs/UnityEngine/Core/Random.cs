// Stand-in for UnityEngine.Random (Unity engine): one shared pseudo-random source.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random source = new System.Random();

        /// <summary>
        /// min included, max excluded (min when they are equal).
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (min < max)
            {
                return min + source.Next(max - min);
            }
            return min - source.Next(min - max);
        }

        /// <summary>
        /// Both ends included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>
        /// 0 to 1, both included.
        /// </summary>
        public static float value
        {
            get { return (float)(source.Next(0, 16777217) / 16777216.0); }
        }

        /// <summary>
        /// Any hue, saturation and brightness; opaque.
        /// </summary>
        public static Color ColorHSV()
        {
            float h = value * 6f;
            float s = value;
            float v = value;
            int sector = (int)h % 6;
            float f = h - (float)Math.Floor(h);
            float p = v * (1f - s);
            float q = v * (1f - s * f);
            float t = v * (1f - s * (1f - f));
            switch (sector)
            {
                case 0: return new Color(v, t, p, 1f);
                case 1: return new Color(q, v, p, 1f);
                case 2: return new Color(p, v, t, 1f);
                case 3: return new Color(p, q, v, 1f);
                case 4: return new Color(t, p, v, 1f);
                default: return new Color(v, p, q, 1f);
            }
        }
    }
}
