using AchievementsSystem.Classes;
using UnityEngine;
using UnityEngine.UI;

namespace AchievementsSystem.UI
{
    /// <summary>
    /// One row of the achievements list; AchievementsUpdater fills it. Tapping the row claims its
    /// pending reward.
    /// </summary>
    public class AchievementsItem : MonoBehaviour
    {
        public AchievementsPrefs.AchivementClass Achivement;

        public Text Label;

        public Image FillBar;

        public Text FillBarText;

        public Image RewardImage;

        /// <summary>
        /// The row's button. A claimed permanent goal stays in the list, so the list is rebuilt to
        /// show it claimed (a claimed timed goal is rebuilt by ReceiveReward itself), and the hero
        /// is saved with the reward.
        /// </summary>
        public void ReceiveReward()
        {
            if (Achivement == null)
            {
                return;
            }
            // A claimed timed goal is only checked for expiry by ReceiveReward.
            bool pending = !Achivement.Received;
            AchievementsMain.ReceiveReward(Achivement);
            if (!pending)
            {
                return;
            }
            if (!Achivement.Tmp && AchievementsMain.UI != null)
            {
                AchievementsMain.UI.OpenAchievements(true);
            }
            Characters.CharactersStorage.SaveLocalCharParameters();
        }
    }
}
