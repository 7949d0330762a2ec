/*
 * Request fields where Version starts null and page starts at 1.
 */
using System;

namespace GuildsSystem.Classes
{
    public class GuildMembersRequest
    {
        public string ServerHashCode;
        public string Version = null;
        public int page = 1;

    }

}
