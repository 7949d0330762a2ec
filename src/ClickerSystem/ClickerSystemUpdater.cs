/*
 * Turns taps on a UI rect into a world position for the click-effect marker and then fires
 * ClickerSystemMain.ClickOnPlane. Start hands the marker to ClickerSystemMain, runs its
 * ElementsDamageEffects setup and starts an endless recharge coroutine. On each tick the coroutine
 * refills the three element charges toward 1 and clears their exhausted flags once they are full,
 * but it pauses while tutorial step 2 is incomplete. A static flag allows one tap per frame and is
 * reset in LateUpdate, together with ClickerSystemMain.DamageFrame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using HelpersScript;
using Characters;

namespace ClickerSystem
{
    public class ClickerSystemUpdater : MonoBehaviour, IPointerClickHandler {

        /// <summary>
        /// Static, so it is shared by every instance: the first tap in a frame sets it, and any
        /// later tap in that frame is dropped until LateUpdate clears it.
        /// </summary>
        private static bool ActiveFrame = false;

        public Transform ClickerEffectPointer;
        public Transform GameCamera;
        private RectTransform ThisRect;

        Vector3 PointerPosition = Vector3.zero;

        /// <summary>
        /// Filled from ClickerSystemMain in Start, but the coroutine and the panel both read and
        /// write ClickerSystemMain.ElementsCharge directly.
        /// </summary>
        public ClickerSystemMain.ElementsChargeClass ElementsCharge;
        
	    void LateUpdate () {
            ActiveFrame = false;
            if (ClickerSystemMain.DamageFrame) ClickerSystemMain.DamageFrame = false;
	    }

        void Start()
        {
            ElementsCharge = ClickerSystemMain.ElementsCharge;
            ThisRect = GetComponent<RectTransform>();
            ClickerSystemMain.ClickerEffectPointer = ClickerEffectPointer;
            ClickerSystemMain.ElementsDamageEffects();
            StartCoroutine(ElementsRecharge());
        }

        /// <summary>
        /// While tutorial step 2 is incomplete, charges stay where they are, but the loop keeps
        /// waiting and checking.
        /// </summary>
        IEnumerator ElementsRecharge()
        {
            while (true)
            {
                bool isRegen = true;
                if (TutorialSystem.TutorialSystemUpdater.Instance != null)
                {
                    if (TutorialSystem.TutorialSystemUpdater.Instance.Steps[2].StepComplete == false) isRegen = false;
                }
                if (isRegen)
                {
                    // The rate is added only below 1 and may overshoot; for example 0.95 plus 0.1
                    // gives 1.05, which the clamps below cut to 1.
                    if (ClickerSystemMain.ElementsCharge.Thunder < 1f) ClickerSystemMain.ElementsCharge.Thunder += AppSettings.SettingsGlobal.Instance.MageRestoreModify;
                    if (ClickerSystemMain.ElementsCharge.Fire < 1f) ClickerSystemMain.ElementsCharge.Fire += AppSettings.SettingsGlobal.Instance.MageRestoreModify;
                    if (ClickerSystemMain.ElementsCharge.Blizzard < 1f) ClickerSystemMain.ElementsCharge.Blizzard += AppSettings.SettingsGlobal.Instance.MageRestoreModify;

                    if (ClickerSystemMain.ElementsCharge.Thunder > 1f) ClickerSystemMain.ElementsCharge.Thunder = 1f;
                    if (ClickerSystemMain.ElementsCharge.Fire > 1f) ClickerSystemMain.ElementsCharge.Fire = 1f;
                    if (ClickerSystemMain.ElementsCharge.Blizzard > 1f) ClickerSystemMain.ElementsCharge.Blizzard = 1f;

                    // The clamp sets exactly 1f, so the exact equality lets a full charge lift its
                    // exhausted flag.
                    if (ClickerSystemMain.ElementsCharge.ThunderExhausted == true && ClickerSystemMain.ElementsCharge.Thunder == 1f) ClickerSystemMain.ElementsCharge.ThunderExhausted = false;
                    if (ClickerSystemMain.ElementsCharge.FireExhausted == true && ClickerSystemMain.ElementsCharge.Fire == 1f) ClickerSystemMain.ElementsCharge.FireExhausted = false;
                    if (ClickerSystemMain.ElementsCharge.BlizzardExhausted == true && ClickerSystemMain.ElementsCharge.Blizzard == 1f) ClickerSystemMain.ElementsCharge.BlizzardExhausted = false;
                }
                
                // Yields one frame per iteration for as many iterations as Skiper returns, so the
                // spacing between ticks is decided there.
                for (int iChrg = 0; iChrg < CorroutineHelper.Skiper(3f, false); iChrg++) yield return null;
            }
        }

        public void OnPointerClick(PointerEventData ped)
        {
            if (ActiveFrame == true) return;
            ActiveFrame = true;
            Vector2 pvec;
            // If the point can't be mapped into the rect, nothing moves and nothing fires, yet the
            // frame is still marked as used.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), ped.position, ped.pressEventCamera, out pvec))
            {
                // With a centred pivot this measures y from the bottom edge; on a rect 400 high, a
                // tap at -200 becomes 0.
                pvec.y = ThisRect.rect.height / 2 + pvec.y;
                // Camera position plus the local offset scaled down by 50; a tap 100 units right
                // of a camera at x 0 lands at x 2.
                PointerPosition.x = GameCamera.position.x + pvec.x / 50;
                PointerPosition.y = GameCamera.position.y + pvec.y / 50;
                PointerPosition.z = 0;

                // Keeps the effect at world height 5 or above.
                if (PointerPosition.y < 5f) PointerPosition.y = 5f;

                ClickerEffectPointer.localPosition = PointerPosition;

                ClickerSystemMain.ClickOnPlane();
                return;
            }
        }

        /// <summary>
        /// Fires a click with no ActiveFrame guard and leaves the marker where the last tap put it.
        /// </summary>
        public void StaticClick()
        {
            ClickerSystemMain.ClickOnPlane();
        }
    }
}
