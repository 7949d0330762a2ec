/*
 * A second paged member list, built like GuildMembers but registered as MembersRequestSection and
 * using LastMembersReq for its cooldown. LoadMembers shows only the name and rank for each row. It
 * then hands MemberID and the kick-vote fields to GuildMemberElement, whose OnEnable chooses the
 * row's controls. Update locks the paginator for 5 seconds after the last request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Collections.Generic;
using GuildsSystem;
using GuildsSystem.Classes;

namespace GuildsSystem.UI{
	public class GuildMembersRequests : MonoBehaviour{
		public GameObject LoadingObj;
		public GameObject CantFindLabel;
		public GameObject Prefab;
		public Transform Content;
		public CanvasGroup PaginatorCanvas;
		public InputField PageField;
		public Button NextPageButton;
		public Button PrevPageButton;

		List<GuildMemberElement> LoadedObjects = new List<GuildMemberElement>();
		float Timer;
		public int page = 1;

		void Awake()
		{
			GuildsSystemMain.MembersRequestSection = this;
		}

		public void Update()
		{
			if(Timer > 0)
			{
				Timer -= Time.deltaTime;
			}else{
				DateTime now = DateTime.UtcNow;
				DateTime lastRequest = now.AddSeconds(-8);
				if(GuildsSystemMain.SystemInfo.LastMembersReq != "0")
				{
					lastRequest = DateTime.ParseExact(GuildsSystemMain.SystemInfo.LastMembersReq, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
				}
				// "0" means no earlier request and gives 8 s elapsed, which unlocks. A request 4 s
				// ago keeps the paginator dimmed and locked until a check finds 5 s have passed.
				TimeSpan elapsed = now.Subtract(lastRequest);
				if(elapsed.TotalSeconds < 5d)
				{
					PaginatorCanvas.alpha = 0.5f;
					PaginatorCanvas.interactable = false;
				}else{
					PaginatorCanvas.alpha = 1f;
					PaginatorCanvas.interactable = true;
				}
				Timer = 3.0f;
			}
		}

		public void GuildMembersRequest()
		{
			// Returns early while Content is hidden. Otherwise the loading marker stays until
			// LoadMembers, which clears it on every path.
			if(!Content.gameObject.activeInHierarchy) return;
			LoadingObj.SetActive(true);
			CantFindLabel.SetActive(false);
			GuildsSystemMain.GuildMembersRequest(false,true);
		}

		public void LoadMembers(GuildMembersResponse data)
		{
			// Paging is locked for each load and reopened only by Update.
			PaginatorCanvas.alpha = 0.5f;
			PaginatorCanvas.interactable = false;
			if(data != null)
			{
				if(data.Members.Count > 0)
				{
					for(int i = 0; i < data.Members.Count; i++)
					{
						GuildMemberElement NewElem = null;
						// Rows are reused by index from the pool, and new ones are cloned, put
						// under Content and rescaled to one.
						if(LoadedObjects.Count >= i+1)
						{
							NewElem = LoadedObjects[i];
						}else{
							GameObject newObj = GameObject.Instantiate(Prefab, Prefab.transform.position, Prefab.transform.rotation);
							newObj.transform.parent = Content;
							newObj.transform.localScale = Vector3.one;
							NewElem = newObj.GetComponent<GuildMemberElement>();
							LoadedObjects.Add(NewElem);
						}
						NewElem.MemberName.text = data.Members[i].MemberName;
						// Rank is i + 1 plus 10 per earlier page, written in Roman numerals: page
						// 2 with index 0 gives 11.
						if(page == 1)
						{
							NewElem.PositionText.text = HelpersScript.IntToRoman.Convert(i+1);
						}else{
							NewElem.PositionText.text = HelpersScript.IntToRoman.Convert(i+1+((page-1)*10));
						}
						NewElem.MemberID = data.Members[i].MemberID;
						NewElem.VotesForKick = data.Members[i].VotesForKick;
						// Read by GuildMemberElement.OnEnable when the row is activated below.
						NewElem.CanVoteForKick = data.Members[i].CanVoteForKick;
						NewElem.gameObject.SetActive(true);
					}
					// Pooled rows beyond this page's count are hidden, not destroyed, so later
					// loads can reuse them.
					if(LoadedObjects.Count > data.Members.Count)
					{
						for(int i = data.Members.Count; i < LoadedObjects.Count; i++)
						{
							LoadedObjects[i].gameObject.SetActive(false);
						}
					}
				}else{
					for(int i = 0; i < LoadedObjects.Count; i++)
					{
						LoadedObjects[i].gameObject.SetActive(false);
					}
					CantFindLabel.SetActive(true);
				}
			}else{
				// A null reply is treated like an empty page.
				for(int i = 0; i < LoadedObjects.Count; i++)
				{
					LoadedObjects[i].gameObject.SetActive(false);
				}
				CantFindLabel.SetActive(true);
			}
			LoadingObj.SetActive(false);
		}

		public void UIAudio(string Sound)
		{
			Audio.AudioMain.PlayUISound(Sound);
		}

		public void NextPage()
		{
			page++;
			PageField.text = page.ToString();
			if(page == 1)
			{
				PrevPageButton.interactable = false;
			}else{
				PrevPageButton.interactable = true;
			}
			GuildMembersRequest();
		}

		public void PrevPage()
		{
			// Nothing happens below page 1; otherwise the request goes through GuildMembersRequest
			// with its visibility check.
			if(page <= 1) return;
			page--;
			PageField.text = page.ToString();
			if(page == 1)
			{
				PrevPageButton.interactable = false;
			}else{
				PrevPageButton.interactable = true;
			}
			GuildMembersRequest();
		}

		public void FieldChangePage()
		{
			// A page of 1 or less, or text that is no number, goes to page 1.
			int newP;
			// Sets the page and calls GuildsSystemMain directly, without the visibility check or
			// loading marker of GuildMembersRequest.
			int.TryParse(PageField.text, out newP);
			if(newP <= 1)
			{
				PageField.text = "1";
				newP = 1;
			}
			page = newP;
			GuildsSystemMain.GuildMembersRequest(false,true);
		}
	}
}
