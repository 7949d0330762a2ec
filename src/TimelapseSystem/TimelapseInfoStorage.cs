using System.Collections.Generic;
using UnityEngine;

namespace TimelapseSystem
{
    /// <summary>
    /// Totals of the current trip, added up by the road's events: "AllDistance", "AllCoins"
    /// (in whole coins) and "AllKills", each an int.
    /// </summary>
    public class TimelapseInfoStorage : MonoBehaviour
    {
        public static TimelapseInfoStorage Instance { set; get; }

        public Dictionary<string, object> Storage = new Dictionary<string, object>();

        void Awake()
        {
            Instance = this;
        }
    }
}
