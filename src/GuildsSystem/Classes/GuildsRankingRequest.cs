/*
 * Ranking request whose Version starts null and Page starts at 1.
 */
using System;

namespace GuildsSystem.Classes
{
    public class GuildsRankingRequest
    {
        public string ServerHashCode;
        public string Version = null;

        public int Page = 1;

    }
}
