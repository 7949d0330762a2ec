/*
 * Guild search result: a response code and one serializable info record per guild found.
 */
using System;
using System.Collections.Generic;

namespace GuildsSystem.Classes
{
	public class FindGuildResponse
	{
		[Serializable]
		public class GuildInfoClass
		{
			public int GuildID;

			public string GuildName;

			public int GuildLevel;

			public int GuildScore;

			public int GuildMembers;

			public string GuildDescription;

			public GuildLogoRecipe GuildLogo;

			public int JState;
		}

		public int ResponseCode;

		public List<GuildInfoClass> Guilds = new List<GuildInfoClass>();
	}
}
