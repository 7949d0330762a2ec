/*
 * Paged list of guild members. GuildMembersRequest sends a request through GuildsSystemMain, and
 * the reply comes back to LoadMembers through GuildMembersSection, set in Awake. LoadMembers fills
 * a reusable pool of GuildMemberElement rows, numbering them in Roman numerals at ten per page,
 * with cups for the top three on page 1. The paginator is locked after each load and reopened by
 * Update once 5 seconds have passed since the last request time in SystemInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Collections.Generic;
using GuildsSystem;
using GuildsSystem.Classes;

namespace GuildsSystem.UI{
	public class GuildMembers : MonoBehaviour{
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
			GuildsSystemMain.GuildMembersSection = this;
		}

		public void Update()
		{
			// Checks every 3 seconds. "0" means no earlier request and gives 8 s elapsed, past the
			// 5 s limit. A request 2 s ago dims the paginator to half alpha and locks it.
			if(Timer > 0)
			{
				Timer -= Time.deltaTime;
			}else{
				DateTime now = DateTime.UtcNow;
				DateTime lastRequest = now.AddSeconds(-8);
				if(GuildsSystemMain.SystemInfo.LastMembersRequest != "0")
				{
					lastRequest = DateTime.ParseExact(GuildsSystemMain.SystemInfo.LastMembersRequest, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
				}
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
			// No request while the list is hidden, and the loading marker stays on until
			// LoadMembers. The second flag is false here and true in GuildMembersRequests.
			if(!Content.gameObject.activeInHierarchy) return;
			LoadingObj.SetActive(true);
			CantFindLabel.SetActive(false);
			GuildsSystemMain.GuildMembersRequest(false,false);
		}

		public void LoadMembers(GuildMembersResponse data)
		{
			// Locks paging at once; only the next Update check reopens it, up to 3 seconds after
			// the cooldown ends.
			PaginatorCanvas.alpha = 0.5f;
			PaginatorCanvas.interactable = false;
			if(data != null)
			{
				if(data.Members.Count > 0)
				{
					for(int i = 0; i < data.Members.Count; i++)
					{
						GuildMemberElement NewElem = null;
						if(LoadedObjects.Count >= i+1)
						{
							NewElem = LoadedObjects[i];
							// Hidden first, so that showing it again runs OnEnable with this member's vote state.
							NewElem.gameObject.SetActive(false);
						}else{
							GameObject newObj = GameObject.Instantiate(Prefab, Prefab.transform.position, Prefab.transform.rotation);
							newObj.transform.parent = Content;
							newObj.transform.localScale = Vector3.one;
							NewElem = newObj.GetComponent<GuildMemberElement>();
							LoadedObjects.Add(NewElem);
						}
						NewElem.MemberName.text = data.Members[i].MemberName;
						NewElem.MemberScore.text = HelpersScript.NumToText.NumberToTextConversion(data.Members[i].MemberScore,10000);
						// Cups mark ranks 1 to 3 on page 1 only. Other rows hide the image with a
						// clear color, since reused rows may still hold a cup.
						if(page == 1)
						{
							if(i == 0)
							{
								NewElem.PositionImage.color = Color.white;
								NewElem.PositionImage.sprite = ResourcesLoader.Loader.Load("UI/Cup_Gold",typeof(Sprite)) as Sprite;
							}else if(i == 1){
								NewElem.PositionImage.color = Color.white;
								NewElem.PositionImage.sprite = ResourcesLoader.Loader.Load("UI/Cup_Silver",typeof(Sprite)) as Sprite;
							}else if(i == 2){
								NewElem.PositionImage.color = Color.white;
								NewElem.PositionImage.sprite = ResourcesLoader.Loader.Load("UI/Cup_Bronze",typeof(Sprite)) as Sprite;
							}else{
								NewElem.PositionImage.color = Color.clear;
							}
							NewElem.PositionText.text = HelpersScript.IntToRoman.Convert(i+1);
						}else{
							NewElem.PositionImage.color = Color.clear;
							// Ranks count 10 per page: page 3 with row index 4 gives rank 25.
							NewElem.PositionText.text = HelpersScript.IntToRoman.Convert(i+1+((page-1)*10));
						}
						NewElem.MemberID = data.Members[i].MemberID;
						if(data.Members[i].IsLed)
						{
							NewElem.LeaderStar.SetActive(true);
						}else{
							NewElem.LeaderStar.SetActive(false);
						}
						NewElem.VotesForKick = data.Members[i].VotesForKick;
						// Set before activation so GuildMemberElement.OnEnable picks the row's
						// controls from it.
						NewElem.CanVoteForKick = data.Members[i].CanVoteForKick;
						NewElem.gameObject.SetActive(true);
					}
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
				for(int i = 0; i < LoadedObjects.Count; i++)
				{
					LoadedObjects[i].gameObject.SetActive(false);
				}
				CantFindLabel.SetActive(true);
			}
			// Moves the paginator to the end of its parent's children, after any rows just
			// appended under the same parent.
			PaginatorCanvas.transform.SetAsLastSibling();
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
			// Page 1 is the floor. The request goes through GuildMembersRequest, so nothing is
			// sent while the list is hidden.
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
			// Values of 1 or less, and text that is no number, go to page 1.
			int newP;
			// Unlike the buttons, this calls GuildsSystemMain directly, so no loading marker is
			// shown and PrevPageButton keeps its state.
			int.TryParse(PageField.text, out newP);
			if(newP <= 1)
			{
				PageField.text = "1";
				newP = 1;
			}
			page = newP;
			GuildsSystemMain.GuildMembersRequest(false,false);
		}
	}
}
