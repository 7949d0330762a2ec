/*
 * Fills and shows a details panel for one equipment slot and lets that item be taken off.
 * OpenPanel reads the slot's item ID from the player's character and looks the item up in the
 * global item dictionary. It then writes the icon, translated type, cost and stat effects into the
 * linked UI, and remembers the slot name. RemoveFromSlot later passes that name to UIUpdater, so
 * it acts on the slot most recently opened with a real item.
 */
using AppSettings;
using Characters;
using ResourcesLoader;
using InventorySystem.Classes;
using UnityEngine;
using UnityEngine.UI;

namespace InventorySystem.UI
{
    public class UIEquipmentDescription : MonoBehaviour
    {
        /// <summary>
        /// Performs the actual removal; RemoveFromSlot forwards the remembered slot name to it.
        /// </summary>
        public UIEquipmentUpdater UIUpdater;

        public Image IconItem;
        public Text TypeValue;
        public Text CostValue;
        /// <summary>
        /// Each effect Text must sit in its own row object, because OpenPanel shows or hides the
        /// Text's parent rather than the Text itself.
        /// </summary>
        public Text EffectStrength;
		public Text EffectDexterity;
		public Text EffectLuck;
		public Text EffectStamina;
        public Text EffectWisdom;

        /// <summary>
        /// Slot name of the last item shown. The string "null" means no item has been opened yet,
        /// and RemoveFromSlot does nothing while it holds that value.
        /// </summary>
        private string SelectedElement = "null";

        /// <summary>
        /// element is expected to be "helmet", "armour", "gloves", "weapon" or "shoes"; any other
        /// name leaves itemID at 0.
        /// </summary>
        public void OpenPanel(string element)
        {
            int itemID = 0;
            if (element == "helmet")
            {
                itemID = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet;
            }
            if (element == "armour")
            {
                itemID = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour;
            }
            if (element == "gloves")
            {
                itemID = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves;
            }
            if (element == "weapon")
            {
                itemID = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon;
            }
            if (element == "shoes")
            {
                itemID = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes;
            }

            // An ID of 0 is treated as nothing to show. The panel stays as it was, and
            // SelectedElement keeps its earlier value.
            if (itemID == 0)
            {
                return;
            }
            
            // IDs missing from ItemsDictionary also return early, so the lookup below only runs on
            // a known key.
            if (!SettingsGlobal.Instance.ItemsDictionary.ContainsKey(itemID))
            {
                return;
            }

            ItemClass itemCl = SettingsGlobal.Instance.ItemsDictionary[itemID];

            // element name
            SelectedElement = element;
            
            // icon
            Sprite ImageLoad = Loader.Load("ItemsIcons/" + itemCl.ItemIcon, typeof(Sprite)) as Sprite;
            // The as cast yields null when the loaded asset is not a Sprite, leaving the image
            // blank.
            IconItem.sprite = ImageLoad;
            // The Image is enabled on every open, so the icon shows even if it was disabled
            // before.
            IconItem.enabled = true;
            
            // type
            TypeValue.text = TranslationEngine.Instance.Trans["Item_Type_Name_" + itemCl.ItemType];

            // cost
            CostValue.text = Mathf.RoundToInt(itemCl.ItemCost / 100).ToString();
            
            // item effect
            // Strength
            if (itemCl.ParametersEffects.Strength > 0)
            {
                // A positive value gets a green plus, so Strength 3 gives
                // "<color=green>+3</color>". A negative value keeps its own minus in red, so -2
                // gives "<color=red>-2</color>". Zero hides the row. The same pattern repeats for
                // each stat below.
                EffectStrength.text = "<color=green>+" + itemCl.ParametersEffects.Strength + "</color>";
                EffectStrength.transform.parent.gameObject.SetActive(true);
            }
            else if (itemCl.ParametersEffects.Strength < 0)
            {
                EffectStrength.text = "<color=red>" + itemCl.ParametersEffects.Strength + "</color>";
                EffectStrength.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                // A hidden row keeps its old text, which is only overwritten when the stat is
                // non-zero again.
                EffectStrength.transform.parent.gameObject.SetActive(false);
            }
            // Dexterity
            if (itemCl.ParametersEffects.Dexterity > 0)
            {
                EffectDexterity.text = "<color=green>+" + itemCl.ParametersEffects.Dexterity + "</color>";
                EffectDexterity.transform.parent.gameObject.SetActive(true);
            }
            else if (itemCl.ParametersEffects.Dexterity < 0)
            {
                EffectDexterity.text = "<color=red>" + itemCl.ParametersEffects.Dexterity + "</color>";
                EffectDexterity.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                EffectDexterity.transform.parent.gameObject.SetActive(false);
            }
            // Luck
            if (itemCl.ParametersEffects.Luck > 0)
            {
                EffectLuck.text = "<color=green>+" + itemCl.ParametersEffects.Luck + "</color>";
                EffectLuck.transform.parent.gameObject.SetActive(true);
            }
            else if (itemCl.ParametersEffects.Luck < 0)
            {
                EffectLuck.text = "<color=red>" + itemCl.ParametersEffects.Luck + "</color>";
                EffectLuck.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                EffectLuck.transform.parent.gameObject.SetActive(false);
            }
            // Stamina
            if (itemCl.ParametersEffects.Stamina > 0)
            {
                EffectStamina.text = "<color=green>+" + itemCl.ParametersEffects.Stamina + "</color>";
                EffectStamina.transform.parent.gameObject.SetActive(true);
            }
            else if (itemCl.ParametersEffects.Stamina < 0)
            {
                EffectStamina.text = "<color=red>" + itemCl.ParametersEffects.Stamina + "</color>";
                EffectStamina.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                EffectStamina.transform.parent.gameObject.SetActive(false);
            }
            // Wisdom
            if (itemCl.ParametersEffects.Wisdom > 0)
            {
                EffectWisdom.text = "<color=green>+" + itemCl.ParametersEffects.Wisdom + "</color>";
                EffectWisdom.transform.parent.gameObject.SetActive(true);
            }
            else if (itemCl.ParametersEffects.Wisdom < 0)
            {
                EffectWisdom.text = "<color=red>" + itemCl.ParametersEffects.Wisdom + "</color>";
                EffectWisdom.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                EffectWisdom.transform.parent.gameObject.SetActive(false);
            }

            // The panel becomes visible only after every field is filled, and only when a known
            // item was found.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Removes the item in the slot last shown by OpenPanel; the call is ignored if no item has
        /// been opened yet.
        /// </summary>
        public void RemoveFromSlot()
        {
            if (SelectedElement == "null")
            {
                return;
            }

            UIUpdater.RemoveFromSlot(SelectedElement);
        }
    }
}
