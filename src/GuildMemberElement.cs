/*
 * One row of a guild member list. The list sections fill its public fields from a server reply and
 * then activate it, and OnEnable turns CanVoteForKick into the controls the row shows. Button
 * handlers either call a GuildsSystemMain request directly or open a SystemMessageUpdater
 * confirmation whose callback sends the request. Leaving, expelling and accepting all require
 * CurrentGuild.ResponseCode to be 0.
 */
using UnityEngine;
using UnityEngine.UI;
using GuildsSystem;
using SystemMessage;

public class GuildMemberElement : MonoBehaviour{
	public Image PositionImage;
	public Text PositionText;
	public Text MemberName;
	public Text MemberScore;
	public Text VoteValue;
	public GameObject LeaderStar;
	public int MemberID;
	public CanvasGroup VoteButtonsCanvas;
	public int VotesForKick;
	public int CanVoteForKick;
	public GameObject VoteBlock;
	public GameObject LeaveBlock;
	public GameObject ExpelBlock;

	/// <summary>
	/// Runs each time the row is activated, so the fields must be set before SetActive(true). 0
	/// locks the vote buttons and hides all three blocks. 1 unlocks the vote buttons with the
	/// blocks hidden. 2 shows only LeaveBlock and 3 shows only ExpelBlock, and both leave the vote
	/// canvas as it was. Any other value changes no block. The vote count text is refreshed in
	/// every case.
	/// </summary>
	private void OnEnable()
	{
		if(CanVoteForKick == 0)
		{
			if(VoteButtonsCanvas)
			{
				VoteButtonsCanvas.interactable = false;
			}
			if(VoteBlock)
			{
				VoteBlock.SetActive(false);
			}
			if(LeaveBlock)
			{
				LeaveBlock.SetActive(false);
			}
			if(ExpelBlock)
			{
				ExpelBlock.SetActive(false);
			}
		}else if(CanVoteForKick == 1){
			if(VoteButtonsCanvas)
			{
				VoteButtonsCanvas.interactable = true;
			}
			if(VoteBlock)
			{
				VoteBlock.SetActive(false);
			}
			if(LeaveBlock)
			{
				LeaveBlock.SetActive(false);
			}
			if(ExpelBlock)
			{
				ExpelBlock.SetActive(false);
			}
		}else if(CanVoteForKick == 2){
			if(VoteBlock)
			{
				VoteBlock.SetActive(false);
			}
			if(LeaveBlock)
			{
				LeaveBlock.SetActive(true);
			}
			if(ExpelBlock)
			{
				ExpelBlock.SetActive(false);
			}
		}else if(CanVoteForKick == 3){
			if(VoteBlock)
			{
				VoteBlock.SetActive(false);
			}
			if(LeaveBlock)
			{
				LeaveBlock.SetActive(false);
			}
			if(ExpelBlock)
			{
				ExpelBlock.SetActive(true);
			}
		}
		if(VoteValue)
		{
			VoteValue.text = TranslationEngine.Instance.Trans["UI_Guild_KickVoteValueText"] + " " + VotesForKick;
		}
	}

	/// <summary>
	/// Only state 0 blocks the vote, and the chosen value goes to the server as given.
	/// </summary>
	public void VoteForKick(int value)
	{
		if(CanVoteForKick == 0) return;
		GuildsSystemMain.VoteForKickRequest(MemberID,value);
	}

	public void LeaveGuild()
	{
		if(GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode != 0) return;
		string output = TranslationEngine.Instance.Trans["System_Message_Text#6"];
		output = output.Replace("%GuildName%", GuildsSystemMain.SystemInfo.CurrentGuild.GuildName);
		SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#4"],output,GuildsSystemMain.LeaveGuildRequest);
	}
	/// <summary>
	/// The member's name is taken from the displayed text, and confirming runs KickThisUser.
	/// </summary>
	public void ExpelFromGuild()
	{
		if(GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode != 0) return;
		string output = TranslationEngine.Instance.Trans["System_Message_Text#7"];
		output = output.Replace("%MemberName%",MemberName.text);
		SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#4"],output,KickThisUser);
	}

	/// <summary>
	/// Has no checks of its own; the ResponseCode guard sits in ExpelFromGuild, before the dialog
	/// opens.
	/// </summary>
	public void KickThisUser()
	{
		GuildsSystemMain.KickUserRequest(MemberID);
	}

	public void AcceptToGuild(bool state)
	{
		if(GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode != 0) return;
		if(!GuildsSystemMain.SystemInfo.CurrentGuild.Settings) return;

		bool result = GuildsSystemMain.AcceptToGuildRequest(state,MemberID);
		// On a true result the row is hidden, so a handled entry leaves the list until the next
		// load.
		if (result) {
			gameObject.SetActive(false);
		}
	}
}
