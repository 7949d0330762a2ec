/*
 * Holds a ResponseCode and a list of member rows, each row carrying an ID, name, score and
 * kick-vote values.
 */
using System;
using System.Collections.Generic;

namespace GuildsSystem.Classes
{
    public class GuildMembersResponse
    {
        public int ResponseCode;
        /// <summary>
        /// Marked serializable so each row can be serialized as an element of Members.
        /// </summary>
        [Serializable]
        public class MemberInfoClass
        {
            public int MemberID;
            public bool IsLed;

            public string MemberName;
            public int MemberScore;
            public int VotesForKick;
            public int CanVoteForKick;
        }
        /// <summary>
        /// Starts as an empty list, so Members is non-null on a new instance.
        /// </summary>
        public List<MemberInfoClass> Members = new List<MemberInfoClass>();
    }
}
