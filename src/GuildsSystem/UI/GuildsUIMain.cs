/*
 * Switches the guild screen between its sections and fills the header with the current guild's
 * data. Awake registers the component as GuildsSystemMain.UIMain, and Start loads the system info.
 * RequestGuildInfo hides every section and shows the loading object before asking GuildsSystemMain
 * for guild info. LoadGuildInfo then reads SystemInfo.CurrentGuild and picks sections by
 * ResponseCode: 3 shows find, rating and create, and 0 shows the member sections and fills
 * MainInfo. Any other code leaves all sections hidden but still removes the loading object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GuildsSystem;

namespace GuildsSystem.UI
{
    public class GuildsUIMain : MonoBehaviour
    {
        public RectTransform ContentRect;

        public GameObject MainLoading;

        public GameObject NoGuild;
        public GameObject CurrentGuild;
        public GameObject DonateForGuild;
        public GameObject GuildMembers;
        public GameObject MembersRequests;
        public GameObject FindGuild;
        public GameObject GuildRating;
        public GameObject CreateGuild;
        public GameObject GuildSettings;

        /// <summary>
        /// Serializable so Unity shows and stores these references as one group in the inspector.
        /// </summary>
        [Serializable]
        public class MainInfoClass
        {
            public Image LogoBImg;
            public Image LogoFImg;
            public Text GuildNameText;
            public Text GuildLevelText;
            public Text GuildMembersText;
            public Text GuildScoreText;
            public Text GuildTreasury;
        }
        public MainInfoClass MainInfo = new MainInfoClass();

        // Use this for initialization
        void Awake()
        {
            GuildsSystemMain.UIMain = this;
        }

        // Use this for initialization
        void Start()
        {
            GuildsSystemMain.LoadSystemInfo();
        }

        public void RequestGuildInfo()
        {
            MainLoading.SetActive(true);
            NoGuild.SetActive(false);
            CurrentGuild.SetActive(false);
            DonateForGuild.SetActive(false);
            GuildMembers.SetActive(false);
            MembersRequests.SetActive(false);
            FindGuild.SetActive(false);
            GuildRating.SetActive(false);
            CreateGuild.SetActive(false);
            // Every section is hidden first so nothing from the previous state stays visible while
            // the request runs.
            GuildSettings.SetActive(false);

            GuildsSystemMain.GuildInfoRequest();
        }

        public void LoadGuildInfo()
        {
            // Loads system info if LoadGuildInfo runs before it was loaded.
            if (GuildsSystemMain.SystemInfo == null)
            {
                GuildsSystemMain.LoadSystemInfo();
            }

            //Нет гильдии
            if (GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode == 3)
            {
                NoGuild.SetActive(true);
                CurrentGuild.SetActive(false);
                DonateForGuild.SetActive(false);
                GuildMembers.SetActive(false);
                MembersRequests.SetActive(false);
                FindGuild.SetActive(true);
                GuildRating.SetActive(true);
                CreateGuild.SetActive(true);
                GuildSettings.SetActive(false);
            }
            //Есть гильдия
            else if (GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode == 0)
            {
                // MembersRequests isn't set in this branch unless Settings is true, so otherwise
                // it keeps its earlier state (hidden after RequestGuildInfo).
                NoGuild.SetActive(false);
                CurrentGuild.SetActive(true);
                DonateForGuild.SetActive(true);
                GuildMembers.SetActive(true);
                FindGuild.SetActive(true);
                GuildRating.SetActive(true);
                CreateGuild.SetActive(false);

                if (GuildsSystemMain.SystemInfo.CurrentGuild.Settings)
                {
                    MembersRequests.SetActive(true);
                    GuildSettings.SetActive(true);
                    // SetActive(true) on an object that is already active doesn't raise OnEnable,
                    // so LoadUI is called to refresh it; GuildSettingsUI stays null until that
                    // component's Awake has run.
                    if (GuildsSystemMain.GuildSettingsUI != null)
                    {
                        GuildsSystemMain.GuildSettingsUI.LoadUI();
                    }
                }
                else
                {
                    GuildSettings.SetActive(false);
                }

                MainInfo.LogoBImg.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/b_" + GuildsSystemMain.SystemInfo.CurrentGuild.GuildLogo.bs, typeof(Sprite)) as Sprite;
                MainInfo.LogoFImg.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/f_" + GuildsSystemMain.SystemInfo.CurrentGuild.GuildLogo.fs, typeof(Sprite)) as Sprite;

                MainInfo.LogoBImg.color = GuildsSystemMain.SystemInfo.CurrentGuild.GuildLogo.bc;
                MainInfo.LogoFImg.color = GuildsSystemMain.SystemInfo.CurrentGuild.GuildLogo.fc;

                MainInfo.GuildNameText.text = GuildsSystemMain.SystemInfo.CurrentGuild.GuildName;
                MainInfo.GuildLevelText.text = GuildsSystemMain.SystemInfo.CurrentGuild.GuildLevel.ToString();
                // Capacity is level × 5; for example, level 3 with 12 members shows "12/15".
                MainInfo.GuildMembersText.text = GuildsSystemMain.SystemInfo.CurrentGuild.GuildMembers + "/" + (GuildsSystemMain.SystemInfo.CurrentGuild.GuildLevel * 5);
                MainInfo.GuildScoreText.text = HelpersScript.NumToText.NumberToTextConversion(GuildsSystemMain.SystemInfo.CurrentGuild.GuildScore);
                // GuildCoins is divided by 100 (integer division) before formatting, and the cap
                // is level × 100; for example, 1,234,500 coins at level 4 gives 12345, shown as
                // "12K/400".
                MainInfo.GuildTreasury.text = HelpersScript.NumToText.NumberToTextConversion(GuildsSystemMain.SystemInfo.CurrentGuild.GuildCoins / 100) + "/" + GuildsSystemMain.SystemInfo.CurrentGuild.GuildLevel * 100;
            }

            MainLoading.SetActive(false);
            // Resets the content's local position to zero after the sections change.
            ContentRect.localPosition = Vector3.zero;
        }
    }
}
