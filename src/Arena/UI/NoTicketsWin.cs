/*
 * An out-of-tickets prompt with the same flag-driven open and close animation as the rewards
 * panel, which puts itself in a static slot on ArenaMain at Awake. Its ad action passes the
 * request on to ArenaMain.ShowTicketsAds and does not close the prompt.
 */
namespace Arena.UI
{
    using UnityEngine;

    public class NoTicketsWin : MonoBehaviour
    {
        public Transform Trans;
        public CanvasGroup Canvas;

        private bool Show;

        public NoTicketsWin()
        {
        }

        private void Awake()
        {
            ArenaMain.UINoTickets = this;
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

                if (Trans.localScale != Vector3.one)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 10f);
            }

            // While closing, input stays enabled until the shrink finishes, so a tap during the
            // short close animation can still reach the buttons.
            if (!Show)
            {
                if (Trans.localScale != Vector3.zero)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 10f);
                else
                {
                    if (Canvas.alpha == 1f)
                        Canvas.alpha = 0f;
                    if (Canvas.interactable)
                        Canvas.interactable = false;
                    if (Canvas.blocksRaycasts)
                        Canvas.blocksRaycasts = false;
                }
            }
        }

        public void ShowWin()
        {
            this.Show = true;
        }

        public void CloseWin()
        {
            Show = false;
        }

        public void ShowAds()
        {
            // Only requests the ad; the prompt stays open until CloseWin is called.
            ArenaMain.ShowTicketsAds();
        }
    }
}
