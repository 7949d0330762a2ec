/*
 * One search result row. FindGuild sets its fields, OnEnable sets the join button from them, and
 * joining goes through a confirmation dialog whose callback sends the request. Joining is refused
 * while CurrentGuild.ResponseCode is 0, the state GuildMemberElement needs for leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using GuildsSystem;
using GuildsSystem.Classes;

namespace GuildsSystem.UI{
	public class FindGuildElement : MonoBehaviour{
		public Text GuildName;
		public Text GuildScore;
		public Text GuildMembers;
		public Text JoinState;
		public Text GuildDescription;
		public Image LogoBImage;
		public Image LogoFImage;
		public Button JoinButton;
		public int GuildID;
		public int JoinRequest;
		public bool CanJoin = true;

		private void OnEnable()
		{
			if(JoinButton != null)
			{
				if(GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode == 0 || !CanJoin)
				{
					JoinButton.interactable = false;
				}else{
					JoinButton.interactable = true;
				}
			}
		}

		public void JoinGuild()
		{
			if(GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode == 0 || !CanJoin) return;
			string message = string.Empty;
			// JoinRequest 0 picks one confirmation text, and any other value picks the second.
			if(JoinRequest == 0)
			{
				message = TranslationEngine.Instance.Trans["System_Message_Text#4"];
			}else{
				message = TranslationEngine.Instance.Trans["System_Message_Text#8"];
			}
			message = message.Replace("%GuildName%", GuildName.text);
			SystemMessage.SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#4"],message,JoinGuildRequest);
		}

		public void JoinGuildRequest()
		{
			// Checked again because the dialog callback can run after the state has changed. After
			// sending, the results list is cleared through FindGuildSection.
			if(GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode == 0 || !CanJoin) return;
			GuildsSystemMain.JoinGuildRequest(GuildID);
			GuildsSystemMain.FindGuildSection.LoadGuild(null);
		}

		public void Refind()
		{
			GuildsSystemMain.FindGuildRequest(GuildName.text);
		}
	}
}
