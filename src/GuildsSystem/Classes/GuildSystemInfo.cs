/*
 * Serializable cache of guild state: the last ranking, members and improve-data responses, the
 * current guild's details, and a group of Last* strings that all start as "0". The three response
 * fields start null, while CurrentGuild is created with the instance.
 */
namespace GuildsSystem.Classes
{
    [System.Serializable]
    public class GuildSystemInfo
    {
        public string LastInfoRequest = "0";
        public GuildsRankingResponse GuildsRanking;
        public GuildMembersResponse GuildMembers;
        public GuildImproveDataResponse GuildImproveData;
        /// <summary>
        /// Nested serializable record of one guild's details; its GuildLogo stays null until
        /// assigned.
        /// </summary>
        [System.Serializable]
        public class CurrentGuildInfo
        {
            public int ResponseCode;
            public string GuildName;
            public string Desc;
            public int GuildLevel;
            public int GuildMembers;
            public int GuildScore;
            public int GuildCoins;
            public GuildLogoRecipe GuildLogo;
            public bool Settings;
            public int Joining;
        }
        /// <summary>
        /// Created eagerly, so CurrentGuild is non-null on a new instance, unlike the three
        /// response fields above.
        /// </summary>
        public CurrentGuildInfo CurrentGuild = new CurrentGuildInfo();
        /// <summary>
        /// These Last* values are strings rather than numbers, each defaulting to "0".
        /// </summary>
        public string LastFindRequest = "0";
        public string LastGuildsRankingRequest = "0";
        public string LastMembersRequest = "0";
        public string LastMembersReq = "0";
        public string LastImproveDataRequest = "0";
        public string LastCoinsGuildSend = "0";
        public string LastJoinGuildRequest = "0";
        public string LastMemberKickVoteRequest = "0";
        public string LastSaveSettings = "0";




    }
}
