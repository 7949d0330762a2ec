/*
 * Request fields: a server hash code and a coin count to send.
 */
namespace GuildsSystem.Classes
{
	public class GuildCoinsSendRequest
	{
		public string ServerHashCode;

		public int Coins;
	}
}
