/*
 * Holds a response code and two coin counts, all ints that are zero until set.
 */
namespace GuildsSystem.Classes
{
    public class GuildImproveDataResponse
    {
        public int ResponseCode;
        public int CurrentCoins;
        public int NextCoins;
    }

}
