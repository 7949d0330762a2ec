/*
 * Runs the element and consumable HUD and its buttons. Every frame it mirrors the three charges
 * into the icon fills and fades the red flashes back to rest. Every 0.2 seconds it refreshes the
 * percentage counters, the fill bars, the mana count and the counts of items 11 and 27. Animator
 * "Show" flags follow each element's exhausted state, and while tutorial step 3 is incomplete only
 * the thunder controls stay visible. Button handlers set ClickerSystemMain.SelectedElement, spend
 * mana to refill the charges or use potions, and flash the matching light red when they refuse.
 */
using UnityEngine;
using UnityEngine.UI;
using Characters;
using InventorySystem;
using FatigueSystem;

namespace ClickerSystem.UI
{
    public class ElementsPanel : MonoBehaviour
    {
        /// <summary>
        /// Awake overwrites this, so with several panels the last one to wake is kept.
        /// </summary>
        public static ElementsPanel Instance { get; set; }
        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// A separate static from ClickerSystemUpdater's, limiting the three restore handlers
        /// together to one action per frame; SelectElement ignores it.
        /// </summary>
        private static bool ActiveFrame = false;

        public GameObject LightingButton;
        public GameObject FireButton;
        public GameObject BlizzardButton;

        public GameObject LightingCharging;
        public GameObject FireCharging;
        public GameObject BlizzardCharging;

        public Image ThunderIcon;
        public Text ThunderCounter;
        public Image ThunderFill;
        public Image FireIcon;
        public Text FireCounter;
        public Image FireFill;
        public Image BlizzardIcon;
        public Text BlizzardCounter;
        public Image BlizzardFill;

        public Image ThunderSelectLight;
        public Image FireSelectLight;
        public Image BlizzardSelectLight;

        public Image RedEmeraldLight;
        public Text RedEmeraldCounter;
        public Image HealthPotionLight;
        public Text HealthPotionCounter;
        public Image StaminaPotionLight;
        public Text StaminaPotionCounter;

        public Animator ThunderFillTrans;
        public Animator FireFillTrans;
        public Animator BlizzardFillTrans;

        /// <summary>
        /// UpdateDelay is the refresh interval and _UpdateDelay the countdown toward the next
        /// refresh.
        /// </summary>
        private float UpdateDelay = 0.2f;
        private float _UpdateDelay = 0.2f;

        void Start()
        {
            // Registers with ClickerSystemMain, then lights up whichever element was already
            // selected; if none matches, no select light changes.
            ClickerSystemMain.Panel = this;
            if (ClickerSystemMain.SelectedElement == ClickerSystemMain.SelectedElementClass.Thunder) SelectElement("thunder");
            if (ClickerSystemMain.SelectedElement == ClickerSystemMain.SelectedElementClass.Fire) SelectElement("fire");
            if (ClickerSystemMain.SelectedElement == ClickerSystemMain.SelectedElementClass.Blizzard) SelectElement("blizzard");
        }

        void LateUpdate()
        {
            ActiveFrame = false;
        }

	    void Update () {
            // Icons follow the charge every frame, while the Fill images and counters below change
            // only at the throttled rate.
            ThunderIcon.fillAmount = ClickerSystemMain.ElementsCharge.Thunder;
            FireIcon.fillAmount = ClickerSystemMain.ElementsCharge.Fire;
            BlizzardIcon.fillAmount = ClickerSystemMain.ElementsCharge.Blizzard;

            // Each frame closes a deltaTime*5 share of the gap to the resting colour, about 8% at
            // 60 fps, so a red flash fades out over a fraction of a second.
            if (ThunderSelectLight.color != Color.white) ThunderSelectLight.color = Color.Lerp(ThunderSelectLight.color, Color.white, Time.deltaTime * 5f);
            if (FireSelectLight.color != Color.white) FireSelectLight.color = Color.Lerp(FireSelectLight.color, Color.white, Time.deltaTime * 5f);
            if (BlizzardSelectLight.color != Color.white) BlizzardSelectLight.color = Color.Lerp(BlizzardSelectLight.color, Color.white, Time.deltaTime * 5f);
            if (RedEmeraldLight.color != Color.clear) RedEmeraldLight.color = Color.Lerp(RedEmeraldLight.color, Color.clear, Time.deltaTime * 5f);
            if (HealthPotionLight.color != Color.clear) HealthPotionLight.color = Color.Lerp(HealthPotionLight.color, Color.clear, Time.deltaTime * 5f);
            if (StaminaPotionLight.color != Color.clear) StaminaPotionLight.color = Color.Lerp(StaminaPotionLight.color, Color.clear, Time.deltaTime * 5f);

            // The countdown makes the block below run about five times a second.
            _UpdateDelay -= Time.deltaTime;
            if (_UpdateDelay <= 0)
            {
                // Charge is shown as a rounded percentage; 0.456 becomes 46.
                ThunderCounter.text = Mathf.RoundToInt(ClickerSystemMain.ElementsCharge.Thunder * 100).ToString();
                FireCounter.text = Mathf.RoundToInt(ClickerSystemMain.ElementsCharge.Fire * 100).ToString();
                BlizzardCounter.text = Mathf.RoundToInt(ClickerSystemMain.ElementsCharge.Blizzard * 100).ToString();

                ThunderFill.fillAmount = ClickerSystemMain.ElementsCharge.Thunder;
                FireFill.fillAmount = ClickerSystemMain.ElementsCharge.Fire;
                BlizzardFill.fillAmount = ClickerSystemMain.ElementsCharge.Blizzard;

                RedEmeraldCounter.text =  CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana.ToString();
                // A missing key shows "0" rather than failing the lookup; item 11 is the one
                // RestoreHealth consumes.
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(11) == false)
                    HealthPotionCounter.text = "0";
                else
                    HealthPotionCounter.text = CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[11].ItemCount.ToString();
                
                // The same pattern is used for item 27, the item RestoreStamina checks.
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(27) == false)
                    StaminaPotionCounter.text = "0";
                else
                    StaminaPotionCounter.text = CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[27].ItemCount.ToString();
                
                _UpdateDelay = UpdateDelay;
            }
 
            // Hides the fill bar while the element is exhausted. Reading the bool first avoids
            // setting it again when it already has that value.
            if(ClickerSystemMain.ElementsCharge.ThunderExhausted)
            {
                if (ThunderFillTrans.GetBool("Show") == true) ThunderFillTrans.SetBool("Show", false);
            }
            else
            {
                if (ThunderFillTrans.GetBool("Show") == false) ThunderFillTrans.SetBool("Show", true);
            }

            if (ClickerSystemMain.ElementsCharge.FireExhausted)
            {
                if (FireFillTrans.GetBool("Show") == true) FireFillTrans.SetBool("Show", false);
            }
            else
            {
                if (FireFillTrans.GetBool("Show") == false) FireFillTrans.SetBool("Show", true);
            }

            if (ClickerSystemMain.ElementsCharge.BlizzardExhausted)
            {
                if (BlizzardFillTrans.GetBool("Show") == true) BlizzardFillTrans.SetBool("Show", false);
            }
            else
            {
                if (BlizzardFillTrans.GetBool("Show") == false) BlizzardFillTrans.SetBool("Show", true);
            }

            // Without a tutorial instance the buttons keep whatever active state they last had.
            if (TutorialSystem.TutorialSystemUpdater.Instance != null)
            {
                if (TutorialSystem.TutorialSystemUpdater.Instance.Steps[3].StepComplete == false)
                {
                    if (FireButton.activeSelf) FireButton.SetActive(false);
                    if (BlizzardButton.activeSelf) BlizzardButton.SetActive(false);

                    if (FireCharging.activeSelf) FireCharging.SetActive(false);
                    if (BlizzardCharging.activeSelf) BlizzardCharging.SetActive(false);
                }
                else
                {
                    if (FireButton.activeSelf == false) FireButton.SetActive(true);
                    if (BlizzardButton.activeSelf == false) BlizzardButton.SetActive(true);

                    if (FireCharging.activeSelf == false) FireCharging.SetActive(true);
                    if (BlizzardCharging.activeSelf == false) BlizzardCharging.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Any other string does nothing. Update then fades the red back to rest.
        /// </summary>
        public void RedHightLight(string s)
        {
            if (s == "thunder") ThunderSelectLight.color = Color.red;
            if (s == "fire") FireSelectLight.color = Color.red;
            if (s == "blizzard") BlizzardSelectLight.color = Color.red;
            if (s == "redemerald") RedEmeraldLight.color = Color.red;
            if (s == "healthpotion") HealthPotionLight.color = Color.red;
            if (s == "staminapotion") StaminaPotionLight.color = Color.red;
        }

        /// <summary>
        /// The three select lights are kept mutually exclusive. An unknown string changes neither
        /// the selection nor the lights.
        /// </summary>
        public void SelectElement(string s)
        {
            if (s == "thunder")
            {
                ClickerSystemMain.SelectedElement = ClickerSystemMain.SelectedElementClass.Thunder;
                ThunderSelectLight.enabled = true;
                FireSelectLight.enabled = false;
                BlizzardSelectLight.enabled = false;
            }

            if (s == "fire")
            {
                ClickerSystemMain.SelectedElement = ClickerSystemMain.SelectedElementClass.Fire;
                ThunderSelectLight.enabled = false;
                FireSelectLight.enabled = true;
                BlizzardSelectLight.enabled = false;
            }


            if (s == "blizzard")
            {
                ClickerSystemMain.SelectedElement = ClickerSystemMain.SelectedElementClass.Blizzard;
                ThunderSelectLight.enabled = false;
                FireSelectLight.enabled = false;
                BlizzardSelectLight.enabled = true;
            }
        }

        /// <summary>
        /// Spends one Mana to set all three charges to 1. The exhausted flags are left to the
        /// recharge coroutine, which clears them on its next unpaused tick because each charge is
        /// then exactly 1.
        /// </summary>
        public void RestoreCharge()
        {
            if (ActiveFrame == true) return;
            ActiveFrame = true;

            // Zero or negative mana refuses and flashes the emerald light.
            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana <= 0)
            {
                RedHightLight("redemerald");
                return;
            }

            CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana--;
            ClickerSystemMain.ElementsCharge.Thunder = 1;
            ClickerSystemMain.ElementsCharge.Fire = 1;
            ClickerSystemMain.ElementsCharge.Blizzard = 1;
        }

        public void RestoreHealth()
        {
            if (ActiveFrame == true) return;
            ActiveFrame = true;

            // A health of zero or less refuses the potion, and so do a missing entry or a count of
            // zero or less.
            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0)
            {
                RedHightLight("healthpotion");
                return;
            }
            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(11) == false)
            {
                RedHightLight("healthpotion");
                return;
            }

            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[11].ItemCount <= 0)
            {
                RedHightLight("healthpotion");
                return;
            }

            // Removes one item 11, then sets Health to whatever MaxHealth.Calculate returns for
            // the player.
            InventoryMain.DropItem(11, 1);
            CharactersStorage.Instance.PlayerCharParams.CharParametes.Health = Characters.Calculations.MaxHealth.Calculate(CharactersStorage.Instance.PlayerCharParams);
        }

        public void RestoreStamina()
        {
            if (ActiveFrame == true) return;
            ActiveFrame = true;

            // Gated on Health, not stamina, just as RestoreHealth is, then on having at least one
            // item 27.
            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0)
            {
                RedHightLight("staminapotion");
                return;
            }
            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(27) == false)
            {
                RedHightLight("staminapotion");
                return;
            }

            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[27].ItemCount <= 0)
            {
                RedHightLight("staminapotion");
                return;
            }

            // Hands off to fs_Main.Restore once the checks pass; nothing in this method takes item
            // 27 out of the inventory.
            FatigueSystem.fs_Main.Restore();
        }
    }
}
