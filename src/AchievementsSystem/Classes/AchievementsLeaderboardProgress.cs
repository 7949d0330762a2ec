using System;
using System.Collections.Generic;

namespace AchievementsSystem.Classes
{
    /// <summary>
    /// Best value reported to each leaderboard, saved as JSON in prefs ("LeaderboardProgress").
    /// Only the list is stored; AchievementsMain rebuilds the dictionary from it after loading.
    /// </summary>
    [Serializable]
    public class AchievementsLeaderboardProgress
    {
        public List<LeaderboardClass> LeaderboardsList = new List<LeaderboardClass>();
        public Dictionary<string, LeaderboardClass> LeaderboardsDictionary = new Dictionary<string, LeaderboardClass>();

        [Serializable]
        public class LeaderboardClass
        {
            public string board;
            public int value;
        }
    }
}
