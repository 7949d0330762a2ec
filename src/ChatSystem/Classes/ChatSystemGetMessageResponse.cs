/*
 * Serializable data shape for a fetched chat response: a channel string and a list of messages,
 * each able to carry a recipe or equipment payload.
 */
namespace ChatSystem.Classes
{
	using Characters.Generator.Classes;
	using System;
	using System.Collections.Generic;
	using static Characters.Parameters.ParametersClass.Parameters;

	public class ChatSystemGetMessageResponse
	{
		[Serializable]
		public class MessageClass
		{
			public string Ch;
			public int mID;
			public int Type;
			public string Name;
			public int id;
			public string Message;
			public RecipeClass Recp;
			public EquipmentClass Eq;
		}

		/// <summary>
		/// Starts as "none" until something overwrites it.
		/// </summary>
		public string gCh = "none";
		public List<MessageClass> Messages = new List<MessageClass>();
	}
}
