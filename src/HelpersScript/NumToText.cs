/*
 * Formats a long as short text for scores and amounts. Values below more (default 10000) are
 * printed in full. Larger values are divided by the largest power of 1000 they reach and get K, M,
 * B, T, q or Q, and the remainder is dropped.
 */
using UnityEngine;

namespace HelpersScript
{
    public class NumToText
    {
        public NumToText()
        {

        }

        /// <summary>
        /// Named values for NumberToTextConversion's more argument.
        /// </summary>
        public class NumConversion
        {
            public const long K = 1000;
        }

        /// <summary>
        /// For example, 1,234,567 becomes "1M", 9,999 stays "9999" and 12,345 gives "12K". A more
        /// below 10000 lets values from more up to 9,999 reach the final full print.
        /// </summary>
        public static string NumberToTextConversion(long i, long more = 10000)
        {
            if (i < more)
            {
                return i.ToString();
            }

            if (i >= 1000000000000000000)
            {
                return (i / 1000000000000000000).ToString() + "Q";
            }

            if (i >= 1000000000000000)
            {
                return (i / 1000000000000000).ToString() + "q";
            }

            if (i >= 1000000000000)
            {
                return (i / 1000000000000).ToString() + "T";
            }

            if (i >= 1000000000)
            {
                return (i / 1000000000).ToString() + "B";
            }

            if (i >= 1000000)
            {
                return (i / 1000000).ToString() + "M";
            }

            if (i >= 10000)
            {
                return (i / NumConversion.K).ToString() + "K";
            }

            return i.ToString();
        }
    }
}
