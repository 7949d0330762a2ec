/*
 * An opponent-search pop-up that animates open and closed like the other league windows and adds
 * trailing dots to its label once per second. ErrorOccured swaps in a failure message and shows
 * the close button. A visible close button is also what stops the dot animation.
 */
namespace Arena.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class SearchingWindow : MonoBehaviour
    {
        public Transform Trans;
        public CanvasGroup Canvas;
        public Text Label;

        public GameObject CloseButton;

        private bool Show;

        /// <summary>
        /// Seconds until the next dot step; set back to 1 after each step.
        /// </summary>
        private float Timer = 1f;
        private int dots = 0;

        public SearchingWindow()
        {
        }

        public void ShowWin()
        {
            // Hiding the close button is what lets the dot animation run. Showing it again in
            // ErrorOccured freezes the label on the failure text.
            this.CloseButton.SetActive(false);
            this.Label.text = TranslationEngine.Instance.Trans["UI_Label_SearchingOpponents"];
            dots = 0;
            this.Show = true;
        }

        public void ErrorOccured()
        {
            this.CloseButton.SetActive(true);
            // Leaves Show unchanged, so the window stays open with the error until CloseWin is
            // called.
            this.Label.text = TranslationEngine.Instance.Trans["UI_Label_SearchingOpponentsFaild"];
        }

        public void CloseWin()
        {
            Show = false;
        }

        private void Awake()
        {
            ArenaMain.UISearching = this;
        }

        private void Update()
        {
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

                if (Timer > 0)
                    Timer -= Time.deltaTime;
                if (Timer < 0)
                {
                    if (!CloseButton.activeSelf)
                    {
                        // Three ticks each add a dot and the fourth restores the base text, so the
                        // label reads base, then one, two and three dots, and the cycle repeats
                        // every four seconds.
                        if (dots >= 3)
                        {
                            Label.text = TranslationEngine.Instance.Trans["UI_Label_SearchingOpponents"];
                            dots = 0;
                        }
                        else
                        {
                            Label.text = Label.text + ".";
                            dots++;
                        }
                    }

                    Timer = 1;
                }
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
    }
}
