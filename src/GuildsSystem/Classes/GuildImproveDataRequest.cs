/*
 * Holds only a ServerHashCode string, which is null until assigned.
 */
namespace GuildsSystem.Classes
{
    public class GuildImproveDataRequest
    {
        public string ServerHashCode;
    }

}
