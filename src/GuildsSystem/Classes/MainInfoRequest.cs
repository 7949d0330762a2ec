/*
 * Holds just a ServerHashCode string, which is null until assigned.
 */
namespace GuildsSystem.Classes
{
    public class MainInfoRequest
    {
        public string ServerHashCode;
    }
}
