using Audio;
using LocalOptions;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Options
{
    /// <summary>
    /// The settings panel (Resources "UI/Options" and "UI/OptionsShop"): toggles for music, sound
    /// and notifications over LocalOptionsMain.LocalSettings. A changed toggle is saved at once;
    /// music stops or plays, and the notifications are scheduled again or cancelled.
    /// </summary>
    public class OptionsUI : MonoBehaviour
    {
        public Toggle MusicToggle;
        public Toggle SoundToggle;
        public Toggle NotificationsToggle;

        /// <summary>
        /// Shows the panel with the toggles set from the saved settings.
        /// </summary>
        public void OpenOptions()
        {
            MusicToggle.isOn = LocalOptionsMain.LocalSettings.MusicToggle;
            SoundToggle.isOn = LocalOptionsMain.LocalSettings.SoundToggle;
            NotificationsToggle.isOn = LocalOptionsMain.LocalSettings.NotificationsToggle;
            gameObject.SetActive(true);
        }

        public void CloseOptions()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The toggles are compared with the settings each frame, so a tap on any of them is
        /// applied on the next frame.
        /// </summary>
        void Update()
        {
            bool changed = false;
            if (MusicToggle.isOn != LocalOptionsMain.LocalSettings.MusicToggle)
            {
                LocalOptionsMain.LocalSettings.MusicToggle = MusicToggle.isOn;
                if (AudioMain.Controller != null)
                {
                    if (MusicToggle.isOn)
                        AudioMain.PlayMusic();
                    else
                        AudioMain.StopMusic();
                }
                changed = true;
            }
            if (SoundToggle.isOn != LocalOptionsMain.LocalSettings.SoundToggle)
            {
                LocalOptionsMain.LocalSettings.SoundToggle = SoundToggle.isOn;
                changed = true;
            }
            if (NotificationsToggle.isOn != LocalOptionsMain.LocalSettings.NotificationsToggle)
            {
                LocalOptionsMain.LocalSettings.NotificationsToggle = NotificationsToggle.isOn;
                NotificationSystem.NotificationSystemMain.SetNotifications();
                changed = true;
            }
            if (changed)
            {
                LocalOptionsMain.SavePrefs();
            }
        }
    }
}
