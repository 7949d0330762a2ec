/*
 * A season-end pop-up that animates like the other league windows. When opened, it writes the
 * season and league as Roman numerals and shows the rewards. Opening it also adds those rewards to
 * the player's stored parameters and saves them, so every ShowWin call credits them again.
 */
namespace Arena.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class SeasonEndWin : MonoBehaviour
    {
        public Transform Trans;
        public CanvasGroup Canvas;

        public Image SeasonIcon;
        public Text SeasonText;
        public Text Description;
        public Text RewardBricks;
        public Text RewardCoins;
        public Text RewardEmeralds;

        private bool Show;

        private void Awake()
        {
            ArenaMain.UINewSeason = this;
        }

        private void Update()
        {
            //canvas shows
            if (Show)
            {
                if (Canvas.alpha == 0)
                    Canvas.alpha = 1;
                if (!Canvas.interactable)
                    Canvas.interactable = true;
                if (!Canvas.blocksRaycasts)
                    Canvas.blocksRaycasts = true;

                if (Trans.localScale != Vector3.one)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 10);
            }

            if (!Show)
            {
                if (Trans.localScale != Vector3.zero)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 10);
                else
                {
                    if (Canvas.alpha == 1)
                        Canvas.alpha = 0;
                    if (Canvas.interactable)
                        Canvas.interactable = false;
                    if (Canvas.blocksRaycasts)
                        Canvas.blocksRaycasts = false;
                }
            }
        }

        public void ShowWin(int season, int league, int bricks, int coins, int emeralds)
        {
            this.Show = true;
            SeasonText.text = HelpersScript.IntToRoman.Convert(season);
            // Replaces the placeholder inside the label's current text, so the placeholder must
            // still be in that text when this runs.
            Description.text = Description.text.Replace("%league%", HelpersScript.IntToRoman.Convert(league));
            RewardBricks.text = "+" + bricks;
            // Coins are divided by 100 with integer division before display, so 250 coins shows
            // +2, while the full 250 is credited below.
            this.RewardCoins.text = "+" + Mathf.RoundToInt((float)(coins / 100));
            RewardEmeralds.text = "+" + emeralds;

            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks += bricks;
            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins += coins;
            // Emeralds are credited to the Mana field.
            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana += emeralds;
            // Saves the updated totals right after they are credited.
            Characters.CharactersStorage.SaveLocalCharParameters(false);
        }

        public void CloseWin()
        {
            Show = false;
        }
    }
}
