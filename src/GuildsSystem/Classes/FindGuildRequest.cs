/*
 * Request fields for a guild search: a server hash code and a name.
 */
namespace GuildsSystem.Classes
{
	public class FindGuildRequest
	{
		public string ServerHashCode;

		public string name;
	}
}
