/*
 * Pairs a ServerHashCode string with a GuildID integer; it has no defaults or logic.
 */
namespace GuildsSystem.Classes
{
    public class GuildJoinRequest
    {
        public string ServerHashCode;
        public int GuildID;
    }
}
