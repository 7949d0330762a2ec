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
            var tmp2 = list[j];
            list[i] = tmp2;
            list[j] = tmp;
        }

        /// <summary>
        /// Every write in the loop goes to idx + 1, which is out of range when idx is the last
        /// index, so the method relies on the loop ending before it writes there.
        /// </summary>
        public static void Shift<T>(this List<T> list, int i, int j)
        {
            var item = list[i];
            for (int idx = list.Count - 1; idx >= 0; idx--)
            {
                if (idx > j)
                {
                    list[idx + 1] = list[idx];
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
