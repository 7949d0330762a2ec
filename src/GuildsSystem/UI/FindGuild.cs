/*
 * Guild search panel. FindGuildsRequest sends the query through GuildsSystemMain, and the reply
 * comes back to LoadGuild because Awake registers this instance as FindGuildSection. LoadGuild
 * fills a pool of FindGuildElement rows that grows as needed and is reused across searches, hiding
 * rows beyond the result count. Update separately locks the search field for 15 seconds after the
 * last request time recorded in SystemInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using GuildsSystem;
using GuildsSystem.Classes;

namespace GuildsSystem.UI{
	public class FindGuild : MonoBehaviour{
		public InputField Input;
		public CanvasGroup InputFieldCanvas;
		public GameObject LoadingObj;
		public GameObject CantFindLabel;
		public GameObject Prefab;
		public Transform Content;

		List<FindGuildElement> LoadedObjects = new List<FindGuildElement>();
		float Timer;

		void Awake()
		{
			GuildsSystemMain.FindGuildSection = this;
		}

		/// <summary>
		/// Checks every 3 seconds rather than each frame, so the field can unlock up to 3 seconds
		/// after the cooldown ends. The stored time is parsed with the app's format and compared to
		/// UtcNow. "0" means no earlier request and gives exactly 15 s elapsed, which unlocks.
		/// Example: a request 10 s ago gives 10 &lt; 15, so the field stays locked.
		/// </summary>
		public void Update()
		{
			if(Timer > 0)
			{
				Timer -= Time.deltaTime;
			}else{
				DateTime now = DateTime.UtcNow;
				DateTime lastRequest = now.AddSeconds(-15);
				if(GuildsSystemMain.SystemInfo.LastFindRequest != "0")
				{
					lastRequest = DateTime.ParseExact(GuildsSystemMain.SystemInfo.LastFindRequest, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
				}
				TimeSpan elapsed = now.Subtract(lastRequest);
				if(elapsed.TotalSeconds < 15d)
				{
					InputFieldCanvas.interactable = false;
				}else{
					InputFieldCanvas.interactable = true;
				}
				Timer = 3.0f;
			}
		}

		/// <summary>
		/// Queries shorter than 3 characters never reach the server and show the not-found label at
		/// once. Otherwise the loading marker stays up until LoadGuild runs, and the field is
		/// cleared.
		/// </summary>
		public void FindGuildsRequest()
		{
			LoadingObj.SetActive(true);
			CantFindLabel.SetActive(false);
			if(Input.text.Length >= 3)
			{
				GuildsSystemMain.FindGuildRequest(Input.text);
				Input.text = string.Empty;
			}else{
				LoadingObj.SetActive(false);
				CantFindLabel.SetActive(true);
			}
		}

		public void LoadGuild(FindGuildResponse data)
		{
			if(data != null)
			{
				if(data.Guilds.Count > 0)
				{
					for(int i = 0; i < data.Guilds.Count; i++)
					{
						FindGuildElement NewElem = null;
						// Row i reuses pooled entry i when the pool already has one, else a new
						// row is cloned and added.
						if(LoadedObjects.Count >= i+1)
						{
							NewElem = LoadedObjects[i];
						}else{
							GameObject newObj = GameObject.Instantiate(Prefab, Prefab.transform.position, Prefab.transform.rotation);
							// Setting parent keeps the clone's world scale, so the local scale is
							// reset to one under Content.
							newObj.transform.parent = Content;
							newObj.transform.localScale = Vector3.one;
							NewElem = newObj.GetComponent<FindGuildElement>();
							LoadedObjects.Add(NewElem);
						}
						NewElem.LogoBImage.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/b_" + data.Guilds[i].GuildLogo.bs,typeof(Sprite)) as Sprite;
						NewElem.LogoFImage.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/f_" + data.Guilds[i].GuildLogo.fs,typeof(Sprite)) as Sprite;
						NewElem.LogoBImage.color = data.Guilds[i].GuildLogo.bc;
						NewElem.LogoFImage.color = data.Guilds[i].GuildLogo.fc;
						NewElem.GuildName.text = data.Guilds[i].GuildName;
						NewElem.GuildScore.text = HelpersScript.NumToText.NumberToTextConversion(data.Guilds[i].GuildScore,10000);
						// Capacity is five per level: level 3 with 12 members shows "12/15" and
						// allows joining, while at 15 members it does not.
						NewElem.GuildMembers.text = data.Guilds[i].GuildMembers.ToString() + "/" + (data.Guilds[i].GuildLevel*5).ToString();
						NewElem.JoinState.text = TranslationEngine.Instance.Trans["UI_Guild_JoiningState" + data.Guilds[i].JState];
						NewElem.JoinRequest = data.Guilds[i].JState;
						NewElem.GuildDescription.text = data.Guilds[i].GuildDescription;
						NewElem.GuildID = data.Guilds[i].GuildID;
						if(data.Guilds[i].GuildMembers < data.Guilds[i].GuildLevel*5)
						{
							NewElem.CanJoin = true;
						}else{
							NewElem.CanJoin = false;
						}
						// CanJoin is set before activation so the row's OnEnable reads this
						// guild's value.
						NewElem.gameObject.SetActive(true);
					}
					if(LoadedObjects.Count > data.Guilds.Count)
					{
						for(int i = data.Guilds.Count; i < LoadedObjects.Count; i++)
						{
							LoadedObjects[i].gameObject.SetActive(false);
						}
					}
					CantFindLabel.SetActive(false);
				}else{
					for(int i = 0; i < LoadedObjects.Count; i++)
					{
						LoadedObjects[i].gameObject.SetActive(false);
					}
					CantFindLabel.SetActive(true);
				}
			}else{
				// A null reply is shown the same as an empty one.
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
	}
}
