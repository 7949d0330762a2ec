/*
 * Serializable arena state, stored as JSON under the Arena_Info preference key and read and
 * written with JsonUtility, so only the public fields of these [Serializable] types take part.
 */
using System.Collections.Generic;

namespace Arena.Classes
{    
    [System.Serializable]
    public class ArenaClass
    {
        public int status;
        public int Season;
        public int League;
        public int Wins;
        public RewardsClass Rewards;
        public List<RewardsClass> PossibleRewards;
        public int NewSeasonStart;
        /// <summary>
        /// Date strings follow the layout of SettingsGlobal.DefaultDateTimeStringFormat; the
        /// default is the earliest DateTime value.
        /// </summary>
        public string LastGetInfo = "0001-01-01 00:00:00";
        public int GroupRotationDate = 3600;
        public string GroupRotationLocalDate = "0001-01-01 00:00:00";
        /// <summary>
        /// Nested types are marked [Serializable] so JsonUtility can include them in the fields and
        /// lists below.
        /// </summary>
        [System.Serializable]
        public class ArenaGroupOpponents
        {
            public string Name;
            public string GPlayID;
        }
        public List<ArenaGroupOpponents> Opponents = new List<ArenaGroupOpponents>();

        [System.Serializable]
        public class RewardsClass
        {
            public int status;
            public int League;
            public int Bricks;
            public int Coins;
            public int Emeralds;
        }

        [System.Serializable]
        public class ArenaOpponentsForFight
        {
            public string Name;
            public string Recipe;
            public string Params;
        }

        public List<ArenaOpponentsForFight> OpponentsForFight = new List<ArenaOpponentsForFight>();
    }
}
