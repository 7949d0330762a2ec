/*
 * Shows and edits the current guild's joining mode and description, and limits how often settings
 * can be saved. Awake registers the component with GuildsSystemMain so other code can call it.
 * OnEnable refills the controls through LoadUI, which reads
 * GuildsSystemMain.SystemInfo.CurrentGuild and hides the panel when the response code isn't 0 or
 * Settings is false. Update checks every 3 seconds whether 15 seconds have passed since the stored
 * last save, and enables SaveButton only then. SaveSettings disables the button and sends the save
 * request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GuildsSystem;

namespace GuildsSystem.UI
{
    public class GuildSettings : MonoBehaviour
    {
        public Toggle JoiningOpen;
        public Toggle JoiningRequest;
        public InputField DescInput;
        public Button SaveButton;

        /// <summary>
        /// Seconds left before Update checks again; it starts at 0, so the first frame runs the
        /// check.
        /// </summary>
        private float Timer;

        // Use this for initialization
        void Awake()
        {
            GuildsSystemMain.GuildSettingsUI = this;
        }

        void OnEnable()
        {
            LoadUI();
        }

        // Update is called once per frame
        public void Update()
        {
            if (Timer > 0)
            {
                Timer -= Time.deltaTime;
                return;
            }

            DateTime dateNowUtc = DateTime.UtcNow;
            // Defaults to 15 seconds ago, so a stored "0" (no save recorded) leaves the button
            // enabled.
            DateTime LastReqTimeUTC = dateNowUtc.AddSeconds(-15.0f);

            if (GuildsSystemMain.SystemInfo.LastSaveSettings != "0")
            {
                // The stored text must match the global format exactly, or ParseExact throws; it
                // is compared against UtcNow, so it is read as UTC.
                LastReqTimeUTC = DateTime.ParseExact(GuildsSystemMain.SystemInfo.LastSaveSettings, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

            TimeSpan dateDiff = dateNowUtc.Subtract(LastReqTimeUTC);

            // For example, a save 10 s ago gives 10 < 15 and the button stays disabled; at 15 s or
            // more it is enabled.
            if (dateDiff.TotalSeconds < 15.0f)
            {
                SaveButton.interactable = false;
            }
            else
            {
                SaveButton.interactable = true;
            }

            Timer = 3.0f;
        }

        public void LoadUI()
        {
            if (GuildsSystemMain.SystemInfo == null)
            {
                GuildsSystemMain.LoadSystemInfo();
            }

            if (GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode != 0)
            {
                this.gameObject.SetActive(false);
                return;
            }

            if (GuildsSystemMain.SystemInfo.CurrentGuild.Settings == false)
            {
                this.gameObject.SetActive(false);
                return;
            }

            // Joining 0 turns on only JoiningOpen and 1 turns on only JoiningRequest; any other
            // value leaves both toggles as they were.
            if (GuildsSystemMain.SystemInfo.CurrentGuild.Joining == 0)
            {
                JoiningOpen.isOn = true;
                JoiningRequest.isOn = false;
            }
            else if (GuildsSystemMain.SystemInfo.CurrentGuild.Joining == 1)
            {
                JoiningOpen.isOn = false;
                JoiningRequest.isOn = true;
            }

            DescInput.text = GuildsSystemMain.SystemInfo.CurrentGuild.Desc;
        }

        /// <summary>
        /// Keeps the two toggles exclusive: true selects JoiningOpen, false selects JoiningRequest.
        /// </summary>
        public void ChangeToggle(bool state)
        {
            if (state)
            {
                JoiningOpen.isOn = true;
                JoiningRequest.isOn = false;
            }
            if (!state)
            {
                JoiningOpen.isOn = false;
                JoiningRequest.isOn = true;
            }
        }

        public void SaveSettings()
        {
            // Disabled at once so a second click can't send another request before Update's next
            // check decides from LastSaveSettings.
            SaveButton.interactable = false;
            GuildsSystemMain.SaveGuildSettingsRequest();
        }
    }
}
