/*
 * Holds five public int fields for a coin-send result, all zero until set, with no logic.
 */
namespace GuildsSystem.Classes
{
    public class GuildCoinsSendResponse
    {
        public int ResponseCode;
        public int CurrentCoins;
        public int NextCoins;
        public int SentCoins;
        public int Level;
    }
}
