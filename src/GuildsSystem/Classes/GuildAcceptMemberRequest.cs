/*
 * Request fields: a server hash code, a user number and a State flag.
 */
namespace GuildsSystem.Classes
{
	public class GuildAcceptMemberRequest
	{
		public string ServerHashCode;

		public int User;

		public bool State;
	}
}
