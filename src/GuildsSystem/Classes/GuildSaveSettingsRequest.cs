/*
 * Settings request whose Version starts null, Join starts at 0 and Desc starts empty.
 */
using System;
using UnityEngine;

namespace GuildsSystem.Classes
{
    public class GuildSaveSettingsRequest
    {
        public string ServerHashCode;
        public string Version = null;


        public int Join = 0;
        public string Desc = string.Empty;
    }
}
