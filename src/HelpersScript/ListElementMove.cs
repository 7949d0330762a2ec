using System.Collections.Generic;

namespace HelpersScript
{
    internal static class ListElementMove
    {
        /// <summary>
        /// Removes the item first and then inserts it, so j is an index in the list after removal.
        /// </summary>
        public static void Move<T>(this List<T> list, int i, int j)
        {
            var item = list[i];
            list.RemoveAt(i);
            list.Insert(j, item);
        }

        public static void Swap<T>(this List<T> list, int i, int j)
        {
            var tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }

        /// <summary>
        /// Puts the item at j, moves the items from j on one place down, and drops the last one.
        /// </summary>
        public static void Shift<T>(this List<T> list, int i, int j)
        {
            var item = list[i];
            for (int idx = list.Count - 1; idx >= 0; idx--)
            {
                if (idx > j)
                {
                    list[idx] = list[idx - 1];
                }
                if (idx <= j)
                {
                    break;
                }
            }
            list[j] = item;
            list.RemoveAt(list.Count - 1);
        }
    }
}
