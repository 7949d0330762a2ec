/*
 * Pages through the guild ranking list. GuildsRankingRequest dims and locks the paginator, shows
 * the loading indicator and asks GuildsSystemMain for the current page. Awake registers the
 * component as GuildsSystemMain.GuildsRankingSection, and the rows are filled through LoadGuild.
 * LoadGuild reuses a pool of row objects, makes new ones only when a page has more guilds than
 * rows made so far, and hides leftovers. Update unlocks the paginator once 3 seconds have passed
 * since the stored last ranking request. NextPage, PrevPage and FieldChangePage change the page
 * number and then request again.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using GuildsSystem;
using Audio;
using HelpersScript;

namespace GuildsSystem.UI
{
    public class GuildsRanking : MonoBehaviour
    {
        public GameObject LoadingObj;
        public GameObject CantFindLabel;

        public GameObject Prefab;
        public Transform Content;

        public CanvasGroup PaginatorCanvas;
        public InputField PageField;
        public Button NextPageButton;
        public Button PrevPageButton;

        /// <summary>
        /// One-based page number; PrevPage and FieldChangePage never set it below 1.
        /// </summary>
        private int page = 1;
        /// <summary>
        /// Pool of row components in display order; index i shows the i-th guild of the current
        /// page.
        /// </summary>
        private List<FindGuildElement> LoadedObjects = new List<FindGuildElement>();

        private float Timer;

        void Awake()
        {
            GuildsSystemMain.GuildsRankingSection = this;
        }

        public void Update()
        {
            // Runs the check about once every 3 seconds rather than every frame.
            if (Timer > 0)
            {
                Timer -= Time.deltaTime;
                return;
            }

            DateTime dateNowUtc = DateTime.UtcNow;
            // A stored "0" means no request has been recorded, so this default of 3 s ago unlocks
            // the paginator.
            DateTime LastReqTimeUTC = dateNowUtc.AddSeconds(-3.0f);

            if (GuildsSystemMain.SystemInfo.LastGuildsRankingRequest != "0")
            {
                LastReqTimeUTC = DateTime.ParseExact(GuildsSystemMain.SystemInfo.LastGuildsRankingRequest, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

            TimeSpan dateDiff = dateNowUtc.Subtract(LastReqTimeUTC);

            // For example, a last request 1.2 s ago keeps the paginator at half opacity and not
            // interactive.
            if (dateDiff.TotalSeconds < 3.0f)
            {
                PaginatorCanvas.alpha = 0.5f;
                PaginatorCanvas.interactable = false;
            }
            else
            {
                PaginatorCanvas.alpha = 1.0f;
                PaginatorCanvas.interactable = true;
            }

            Timer = 3.0f;
        }

        public void GuildsRankingRequest()
        {
            PaginatorCanvas.alpha = 0.5f;
            PaginatorCanvas.interactable = false;

            // Setting Timer here keeps Update from unlocking the paginator for the next 3 seconds,
            // even before the stored request time changes.
            Timer = 3.0f;

            LoadingObj.SetActive(true);
            CantFindLabel.SetActive(false);
            GuildsSystemMain.GuildsRankingRequest(page);
        }

        public void LoadGuild(Classes.GuildsRankingResponse data)
        {
            // Null data or an empty list falls to the else branch, which hides every row and shows
            // CantFindLabel.
            if (data != null && data.Guilds.Count > 0)
            {
                for (int i = 0; i < data.Guilds.Count; i++)
                {
                    FindGuildElement Row = null;

                    // Reuses the pooled row at index i when the pool already has at least i + 1
                    // rows.
                    if (LoadedObjects.Count >= i + 1)
                    {
                        Row = LoadedObjects[i];
                    }
                    else
                    {
                        GameObject NewObj = Instantiate(Prefab, Prefab.transform.position, Prefab.transform.rotation);
                        // Assigning parent keeps the world scale, so localScale is reset to one
                        // afterwards.
                        NewObj.transform.parent = Content;
                        NewObj.transform.localScale = Vector3.one;
                        Row = NewObj.GetComponent<FindGuildElement>();
                        LoadedObjects.Add(Row);
                    }

                    // Logo sprites are loaded from Resources by adding the logo's style values to
                    // the b_ and f_ prefixes.
                    Row.LogoBImage.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/b_" + data.Guilds[i].GuildLogo.bs, typeof(Sprite)) as Sprite;
                    Row.LogoFImage.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/f_" + data.Guilds[i].GuildLogo.fs, typeof(Sprite)) as Sprite;

                    Row.LogoBImage.color = data.Guilds[i].GuildLogo.bc;
                    Row.LogoFImage.color = data.Guilds[i].GuildLogo.fc;

                    Row.GuildName.text = data.Guilds[i].GuildName;
                    Row.GuildScore.text = HelpersScript.NumToText.NumberToTextConversion(data.Guilds[i].GuildScore);
                    Row.GuildID = data.Guilds[i].GuildID;

                    Row.gameObject.SetActive(true);
                }

                // For example, with 7 pooled rows and 5 guilds, rows 5 and 6 are hidden.
                if (LoadedObjects.Count > data.Guilds.Count)
                {
                    for (int i = data.Guilds.Count; i < LoadedObjects.Count; i++)
                    {
                        LoadedObjects[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < LoadedObjects.Count; i++)
                {
                    LoadedObjects[i].gameObject.SetActive(false);
                }

                CantFindLabel.SetActive(true);
            }

            LoadingObj.SetActive(false);

            // Puts the paginator after all its siblings in its parent's order each time a page
            // loads.
            PaginatorCanvas.transform.SetAsLastSibling();
        }
        
        /// <summary>
        /// There is no upper page limit here; after the increment page is at least 2, so
        /// PrevPageButton ends up interactable.
        /// </summary>
        public void NextPage()
        {
            page++;
            PageField.text = page.ToString();

            if (page == 1)
            {
                PrevPageButton.interactable = false;
            }
            else
            {
                PrevPageButton.interactable = true;
            }

            GuildsRankingRequest();
        }

        public void PrevPage()
        {
            // On page 1 nothing changes and no request is sent.
            if (page > 1)
            {
                page--;
                PageField.text = page.ToString();

                if (page == 1)
                {
                    PrevPageButton.interactable = false;
                }
                else
                {
                    PrevPageButton.interactable = true;
                }

                GuildsRankingRequest();
            }
        }

        public void FieldChangePage()
        {
            int convResult;
            // TryParse leaves convResult at 0 for empty or non-numeric text, so that text also
            // lands on page 1.
            int.TryParse(PageField.text, out convResult);

            // Input of 1 or less goes to page 1.
            if (convResult <= 1)
            {
                PageField.text = "1";
                convResult = 1;
            }
            page = convResult;
            GuildsRankingRequest();
        }

        /// <summary>
        /// Plays a named UI sound through AudioMain.
        /// </summary>
        public void UIAudio(string Sound)
        {
            AudioMain.PlayUISound(Sound);
        }
    }
}
