/*
 * Holds a ResponseCode and a Join integer, both zero until set.
 */
using UnityEngine;

namespace GuildsSystem.Classes
{
    public class GuildSaveSettingsResponse
    {
        public int ResponseCode;
        
        public int Join;
    }
}
