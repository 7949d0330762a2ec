/*
 * Holds a ResponseCode and a list of guild rows, each with an ID, name, score and logo recipe.
 */
using System;
using System.Collections.Generic;

namespace GuildsSystem.Classes
{
    public class GuildsRankingResponse
    {

        public int ResponseCode;

        [Serializable]
        public class GuildInfoClass
        {
            public int GuildID;
            public string GuildName;
            public int GuildScore;
            public GuildLogoRecipe GuildLogo;
        }
        /// <summary>
        /// Starts as an empty list, so Guilds is non-null on a new instance.
        /// </summary>
        public List<GuildInfoClass> Guilds = new List<GuildInfoClass>();
    }
}
