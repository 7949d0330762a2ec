/*
 * Shows or hides a shop panel from a Show flag. Update sets the CanvasGroup's alpha, interaction
 * and raycast blocking to match the flag, and eases the scale toward one or zero. ShowUI and
 * CloseUI share a static latch that LateUpdate clears, so only the first call per frame, across
 * all panels, takes effect.
 */
using UnityEngine;

namespace ContentShop.UI
{
	public class ContentShopUI : MonoBehaviour
	{
		public Transform Trans;
		public CanvasGroup Canvas;
		private bool Show;

		static bool ActiveFrame = false;

		void LateUpdate()
		{
			ActiveFrame = false;
		}

		void Update()
		{
			if(Show)
			{
				if(Canvas.alpha == 0) Canvas.alpha = 1;
				if(Canvas.interactable == false) Canvas.interactable = true;
				if(Canvas.blocksRaycasts == false) Canvas.blocksRaycasts = true;

				// At 5 units per second, scale grows from zero to one in 0.2 seconds.
				if(Trans.localScale != Vector3.one) Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 5);
			}

			if(!Show)
			{
				if(Canvas.alpha == 1) Canvas.alpha = 0;
				if(Canvas.interactable == true) Canvas.interactable = false;
				if(Canvas.blocksRaycasts == true) Canvas.blocksRaycasts = false;

				if(Trans.localScale != Vector3.zero) Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 5);
			}
        }

		public void ShowUI()
		{
			if(ActiveFrame) return;
			else ActiveFrame = true;

			// The latch is already set at this point, so a refused open still blocks other calls
			// this frame.
			if(ContentShopMain.Instance.IsInitialized() == false) return;
			Show = true;
		}

		public void CloseUI()
		{
			if(ActiveFrame) return;
			else ActiveFrame = true;

			Show = false;
		}
	}
}
