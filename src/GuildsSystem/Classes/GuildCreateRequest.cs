/*
 * Bundles ServerHashCode, name, desc and a GuildLogoRecipe; every field is null until assigned.
 */
namespace GuildsSystem.Classes
{
    public class GuildCreateRequest
    {
        public string ServerHashCode;
        public string name;
        public string desc;
        public GuildLogoRecipe logo;
    }
}
