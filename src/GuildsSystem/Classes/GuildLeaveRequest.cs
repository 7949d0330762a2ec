/*
 * Pairs a ServerHashCode string with a UserID integer; it has no defaults or logic.
 */
namespace GuildsSystem.Classes
{
    public class GuildLeaveRequest
    {
        public string ServerHashCode;
        public int UserID;
    }
}
