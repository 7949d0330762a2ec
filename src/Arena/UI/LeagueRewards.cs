/*
 * A rewards pop-up that puts itself in a static slot on ArenaMain at Awake and animates open or
 * closed every frame from one private flag. ShowWin and CloseWin only flip that flag. Update then
 * scales the panel toward full or zero size and turns the CanvasGroup's visibility and input on or
 * off.
 */
namespace Arena.UI
{
    using UnityEngine;
    using System.Collections.Generic;

    public class LeagueRewards : MonoBehaviour 
    {
        [System.Serializable]
        public class ElementsClass
        {
            public UnityEngine.UI.Text BricksText;
            public UnityEngine.UI.Text CoinsText;
            public UnityEngine.UI.Text EmeraldsText;

            public ElementsClass()
            {
            }
        }

        public Transform Trans;
        public CanvasGroup Canvas;

        private bool Show;

        /// <summary>
        /// Holds text slots for brick, coin and emerald amounts per entry; nothing in this class
        /// writes to them.
        /// </summary>
        public List<ElementsClass> Elements = new List<ElementsClass>();

        public LeagueRewards()
        {
        }

        public void ShowWin()
        {
            this.Show = true;
        }

        public void CloseWin()
        {
            Show = false;
        }

        private void Awake()
        {
            ArenaMain.UILeagueRewards = this;
        }

        private void Update()
        {
            //canvas showing
            if (Show)
            {
                if (Canvas.alpha == 0f)
                    Canvas.alpha = 1f;
                if (!Canvas.interactable)
                    Canvas.interactable = true;
                if (!Canvas.blocksRaycasts)
                    Canvas.blocksRaycasts = true;

                // Scale moves at up to 10 units of distance per second, so going from zero to
                // (1,1,1), about 1.73 away, takes roughly 0.17 s.
                if (Trans.localScale != Vector3.one)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 10f);
            }

            if (!Show)
            {
                if(Trans.localScale != Vector3.zero)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 10f);
                else
                {
                    // The canvas is hidden and stops taking input only once the shrink has reached
                    // exactly zero, which MoveTowards does on its last step.
                    if (Canvas.alpha == 1f)
                        Canvas.alpha = 0f;
                    if (Canvas.interactable)
                        Canvas.interactable = false;
                    if (Canvas.blocksRaycasts)
                        Canvas.blocksRaycasts = false;
                }
            }
        }
    }
}
