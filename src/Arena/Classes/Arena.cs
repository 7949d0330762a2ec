/*
 * Plain public-field message classes for arena requests and replies, holding data without
 * behavior.
 */
using System.Collections.Generic;

namespace Arena.Classes
{
    public class ArenaInfoRequest
    {
        public string ServerHashCode;
        public int Wins;
    }

    public class ArenaOpponentsRequest
    {
        public string ServerHashCode;
    }

    public class ArenaOpponentsResponse
    {
        /// <summary>
        /// Starts as an empty list, so a newly constructed response has zero opponents rather than
        /// null.
        /// </summary>
        public List<ArenaClass.ArenaOpponentsForFight> Opponents = new List<ArenaClass.ArenaOpponentsForFight>();
        public int status;
    }
}
