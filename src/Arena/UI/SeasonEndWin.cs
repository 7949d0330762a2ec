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
        private string DescriptionText;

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
            // The label's first text, with its placeholder, is kept for every later call.
            if (DescriptionText == null)
                DescriptionText = Description.text;
            Description.text = DescriptionText.Replace("%league%", HelpersScript.IntToRoman.Convert(league));
            RewardBricks.text = "+" + bricks;
            // Coins are shown in hundreds, rounded, while the full amount is credited below.
            this.RewardCoins.text = "+" + Mathf.RoundToInt(coins / 100f);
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
