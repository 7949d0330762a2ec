/*
 * Animates a popup that announces a league with a Roman numeral and an icon. ShowWin and CloseWin
 * only set a flag, and Update does the work each frame. When shown, it makes the CanvasGroup
 * visible and clickable at once and grows the window toward full scale. When closed, it shrinks
 * the window to zero scale first and only then hides the group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Arena.UI
{
    public class NewLeagueWindow : MonoBehaviour {

        public Transform Trans;
        public CanvasGroup Canvas;
        public Image LeagueIcon;
        public Text LeagueText;

        bool Show;

	    void Awake() {
            // Registers this window as ArenaMain.UINewLeague, so ShowWin reaches whichever
            // instance woke last.
            ArenaMain.UINewLeague = this;
	    }

	    void Update()
	    {
	        if (Show)
	        {
	            if (Canvas.alpha == 0)
	            {
	                Canvas.alpha = 1;
	            }
	            if (Canvas.interactable == false)
	            {
	                Canvas.interactable = true;
	            }
                if (Canvas.blocksRaycasts == false)
	            {
                    Canvas.blocksRaycasts = true;
	            }

	            if (Trans.localScale != Vector3.one)
	            {
	                // At 10 units per second a full grow from 0 to 1 takes 0.1 seconds.
	                // MoveTowards lands exactly on the target, so the inequality check ends the
	                // animation.
	                Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime*10.0f);
                }
            }

	        if (Show == false)
	        {
	            if (Trans.localScale != Vector3.zero)
	            {
	                Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime*10.0f);
	            }
	            else
	            {

	                // The group is hidden only once scale is exactly zero, so the shrink stays
	                // visible until it finishes.
	                if (Canvas.alpha == 1)
	                {
	                    Canvas.alpha = 0;
	                }
	                if (Canvas.interactable == true)
	                {
	                    Canvas.interactable = false;
	                }
	                if (Canvas.blocksRaycasts == true)
	                {
	                    Canvas.blocksRaycasts = false;
	                }
                }
	        }
        }

	    public void ShowWin(int league)
	    {
	        Show = true;


	        LeagueText.text = HelpersScript.IntToRoman.Convert(league);

            Sprite leagueSprite = ResourcesLoader.Loader.Load("LeagueIcons/League_" + league, typeof(Sprite)) as Sprite;
            LeagueIcon.sprite = leagueSprite;


        }

        public void CloseWin()
	    {
	        Show = false;
	    }




	}
}
