/*
 * Holds a ServerHashCode plus two ints, Member and Value, with no defaults or logic.
 */
namespace GuildsSystem.Classes
{
    public class GuildMemberKickRequest
    {
        public string ServerHashCode;
        public int Member;
        public int Value;
    }
}
