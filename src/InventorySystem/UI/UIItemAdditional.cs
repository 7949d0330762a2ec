/*
 * Fills and toggles a detail panel for the item shown by ItemElement, used in the inventory and,
 * with isShop set, in a city shop. Opening looks the item up in ItemsDictionary and finds the city
 * matching the player's distance from start. It then fills type, cost, owned count and five stat
 * rows, comparing gear with the item in the same equipment slot. Optional fields left null skip
 * their part. The action methods pass the item ID on to InventoryMain or CityShopMain, guarded by
 * a static lock that LateUpdate releases.
 */
using UnityEngine;

namespace InventorySystem.UI
{
    public class UIItemAdditional : MonoBehaviour
    {

        /// <summary>
        /// Supplies the ItemID that every lookup and action in this panel uses.
        /// </summary>
        public UIItemElement ItemElement;
        public UnityEngine.UI.Text TypeValue;
        public UnityEngine.UI.Text CostValue;
        public UnityEngine.UI.Text YouHaveValue;
        public UnityEngine.UI.Text EffectStrength;
        public UnityEngine.UI.Text EffectDexterity;
        public UnityEngine.UI.Text EffectLuck;
        public UnityEngine.UI.Text EffectStamina;
        public UnityEngine.UI.Text EffectWisdom;
        public GameObject BuyButton;
        public GameObject EquipButton;
        /// <summary>
        /// When true, opening is refused for items the current city's shop does not list.
        /// </summary>
        public bool isShop;

        /// <summary>
        /// Shared by all instances; after an action the lock holds until LateUpdate has counted
        /// this from 5 down to 0 and then run once more.
        /// </summary>
        static int ActiveFrameCounter = 5;
        /// <summary>
        /// Blocks DropItem, EquipItem, BuyItem and SellItem while true; whichever of them runs
        /// first sets it.
        /// </summary>
        static bool ActiveFrame = false;

        /// <summary>
        /// LateUpdate only runs while this panel's object is active, and every active instance
        /// decrements the same static counter. The lock therefore lasts six LateUpdate calls across
        /// all panels together: 5 to 4, 3, 2, 1, 0, then reset to 5 and release.
        /// </summary>
        void LateUpdate()
        {
            if (ActiveFrame)
            {
                if (ActiveFrameCounter > 0)
                {
                    ActiveFrameCounter--;
                }
                else
                {
                    ActiveFrameCounter = 5;
                    ActiveFrame = false;
                }
            }
        }
        /// <summary>
        /// Toggles on the panel object's own active state: an inactive panel is filled and shown,
        /// an active one is hidden. Opening stops early, leaving the panel hidden, when the item is
        /// unknown or, in shop mode, not sold in the current city.
        /// </summary>
        public void OpenCloseAdditionalInfo()
        {

            if (!gameObject.activeSelf)
            {
                if (!AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(ItemElement.ItemID))
                {
                    return;
                }
                // Picks the city whose DistanceFromStart equals the player's: cities at 0, 50 and
                // 120 with the player at 50 give the second city's ID. With no match the loop ends
                // holding the last city's ID; with an empty list city_id stays 0.
                int city_id = 0;
                for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++)
                {
                    city_id = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
                    if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart == AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                    {
                        break;
                    }
                }
                // CitiesDictionary is indexed directly with the ID found above, so that ID must be
                // one of its keys.
                if (isShop && !AppSettings.SettingsGlobal.Instance.CitiesDictionary[city_id].ItemsInShopDictinary.ContainsKey(ItemElement.ItemID))
                {
                    return;
                }
                int Cost = AppSettings.SettingsGlobal.Instance.ItemsDictionary[ItemElement.ItemID].ItemCost;
                InventorySystem.Classes.ItemClass itemInfoFromSettings = AppSettings.SettingsGlobal.Instance.ItemsDictionary[ItemElement.ItemID];

                // The equip button is optional; when present it is shown only for the five
                // wearable types.
                if (EquipButton != null)
                {
                    if (itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Armour || itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Helmet || itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Gloves || itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Shoes || itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Weapon)
                    {
                        EquipButton.SetActive(true);
                    }
                    else
                    {
                        EquipButton.SetActive(false);
                    }
                }

                // The label is a translation key built from the enum name, so ItemType Armour
                // reads "Item_Type_Name_Armour".
                TypeValue.text = TranslationEngine.Instance.Trans["Item_Type_Name_" + itemInfoFromSettings.ItemType.ToString()];
                if (CostValue != null)
                {
                    // Half the cost, shown in hundreds and rounded: Cost 1250 gives 6.25, so 6.
                    CostValue.text = Mathf.RoundToInt(Cost / 200f).ToString();
                }

                if (BuyButton != null)
                {
                    // Compares the raw Cost, not the halved figure shown above, with the player's
                    // coins; coins equal to the cost still show the button.
                    if (Cost > Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins)
                    {
                        BuyButton.SetActive(false);
                    }
                    else
                    {
                        BuyButton.SetActive(true);
                    }
                }
                if (YouHaveValue != null)
                {
                    // An item not owned shows 0.
                    if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(ItemElement.ItemID))
                    {
                        YouHaveValue.text = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[ItemElement.ItemID].ItemCount.ToString();
                    }
                    else
                    {
                        YouHaveValue.text = "0";
                    }
                }

                // Stat rows are filled only for gear types; other items hide them.
                if (itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Armour || itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Helmet || itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Gloves || itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Shoes || itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Weapon)
                {
                    // Finds the ID equipped in the slot matching this item's type; 0 means that
                    // slot is empty.
                    int item_in_slot = 0;
                    if (itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Armour)
                    {
                        item_in_slot = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour;
                    }
                    if (itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Helmet)
                    {
                        item_in_slot = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet;
                    }
                    if (itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Gloves)
                    {
                        item_in_slot = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves;
                    }
                    if (itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Shoes)
                    {
                        item_in_slot = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes;
                    }
                    if (itemInfoFromSettings.ItemType == InventorySystem.Classes.ItemTypeClass.Weapon)
                    {
                        item_in_slot = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon;
                    }

                    // Stays null for an empty slot, which skips every comparison below, so the
                    // rows show only the item's own values.
                    InventorySystem.Classes.ItemClass ItemInEquipmentOnSlot = null;
                    if (item_in_slot != 0)
                    {
                        // Read from ItemsDictionary without a presence check, so the equipped ID
                        // must be a known item.
                        ItemInEquipmentOnSlot = AppSettings.SettingsGlobal.Instance.ItemsDictionary[item_in_slot];
                    }

                    // Each stat row follows one pattern. A positive value shows green with a plus
                    // sign, a negative one shows red with its own minus sign, and zero hides the
                    // row's parent object.
                    if (itemInfoFromSettings.ParametersEffects.Strength > 0)
                    {
                        EffectStrength.text = "<color=green>+" + itemInfoFromSettings.ParametersEffects.Strength + "</color>";
                        EffectStrength.transform.parent.gameObject.SetActive(true);
                    }
                    else if (itemInfoFromSettings.ParametersEffects.Strength < 0)
                    {
                        EffectStrength.text = "<color=red>" + itemInfoFromSettings.ParametersEffects.Strength + "</color>";
                        EffectStrength.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        EffectStrength.transform.parent.gameObject.SetActive(false);
                    }

                    // Difference is the new item's stat minus the equipped one's, appended in
                    // brackets. Strength 5 against an equipped 3 shows "+5 (+2)" with a green
                    // bracket; 2 against 3 shows "+2 (-1)" with a red bracket; equal values append
                    // nothing.
                    int Difference = 0;
                    if (ItemInEquipmentOnSlot != null)
                    {
                        Difference = itemInfoFromSettings.ParametersEffects.Strength - ItemInEquipmentOnSlot.ParametersEffects.Strength;
                        if (Difference > 0)
                        {
                            EffectStrength.text += " (<color=green>+" + Difference + "</color>)";
                        }
                        else if (Difference < 0)
                        {
                            EffectStrength.text += " (<color=red>" + Difference + "</color>)";
                        }
                    }

                    // Dexterity, Luck, Stamina and Wisdom repeat the Strength steps, with
                    // Difference overwritten for each stat.
                    if (itemInfoFromSettings.ParametersEffects.Dexterity > 0)
                    {
                        EffectDexterity.text = "<color=green>+" + itemInfoFromSettings.ParametersEffects.Dexterity + "</color>";
                        EffectDexterity.transform.parent.gameObject.SetActive(true);
                    }
                    else if (itemInfoFromSettings.ParametersEffects.Dexterity < 0)
                    {
                        EffectDexterity.text = "<color=red>" + itemInfoFromSettings.ParametersEffects.Dexterity + "</color>";
                        EffectDexterity.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        EffectDexterity.transform.parent.gameObject.SetActive(false);
                    }
                    if (ItemInEquipmentOnSlot != null)
                    {
                        Difference = itemInfoFromSettings.ParametersEffects.Dexterity - ItemInEquipmentOnSlot.ParametersEffects.Dexterity;
                        if (Difference > 0)
                        {
                            EffectDexterity.text += " (<color=green>+" + Difference + "</color>)";
                        }
                        else if (Difference < 0)
                        {
                            EffectDexterity.text += " (<color=red>" + Difference + "</color>)";
                        }
                    }

                    if (itemInfoFromSettings.ParametersEffects.Luck > 0)
                    {
                        EffectLuck.text = "<color=green>+" + itemInfoFromSettings.ParametersEffects.Luck + "</color>";
                        EffectLuck.transform.parent.gameObject.SetActive(true);
                    }
                    else if (itemInfoFromSettings.ParametersEffects.Luck < 0)
                    {
                        EffectLuck.text = "<color=red>" + itemInfoFromSettings.ParametersEffects.Luck + "</color>";
                        EffectLuck.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        EffectLuck.transform.parent.gameObject.SetActive(false);
                    }
                    if (ItemInEquipmentOnSlot != null)
                    {
                        Difference = itemInfoFromSettings.ParametersEffects.Luck - ItemInEquipmentOnSlot.ParametersEffects.Luck;
                        if (Difference > 0)
                        {
                            EffectLuck.text += " (<color=green>+" + Difference + "</color>)";
                        }
                        else if (Difference < 0)
                        {
                            EffectLuck.text += " (<color=red>" + Difference + "</color>)";
                        }
                    }

                    if (itemInfoFromSettings.ParametersEffects.Stamina > 0)
                    {
                        EffectStamina.text = "<color=green>+" + itemInfoFromSettings.ParametersEffects.Stamina + "</color>";
                        EffectStamina.transform.parent.gameObject.SetActive(true);
                    }
                    else if (itemInfoFromSettings.ParametersEffects.Stamina < 0)
                    {
                        EffectStamina.text = "<color=red>" + itemInfoFromSettings.ParametersEffects.Stamina + "</color>";
                        EffectStamina.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        EffectStamina.transform.parent.gameObject.SetActive(false);
                    }
                    if (ItemInEquipmentOnSlot != null)
                    {
                        Difference = itemInfoFromSettings.ParametersEffects.Stamina - ItemInEquipmentOnSlot.ParametersEffects.Stamina;
                        if (Difference > 0)
                        {
                            EffectStamina.text += " (<color=green>+" + Difference + "</color>)";
                        }
                        else if (Difference < 0)
                        {
                            EffectStamina.text += " (<color=red>" + Difference + "</color>)";
                        }
                    }

                    if (itemInfoFromSettings.ParametersEffects.Wisdom > 0)
                    {
                        EffectWisdom.text = "<color=green>+" + itemInfoFromSettings.ParametersEffects.Wisdom + "</color>";
                        EffectWisdom.transform.parent.gameObject.SetActive(true);
                    }
                    else if (itemInfoFromSettings.ParametersEffects.Wisdom < 0)
                    {
                        EffectWisdom.text = "<color=red>" + itemInfoFromSettings.ParametersEffects.Wisdom + "</color>";
                        EffectWisdom.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        EffectWisdom.transform.parent.gameObject.SetActive(false);
                    }
                    if (ItemInEquipmentOnSlot != null)
                    {
                        Difference = itemInfoFromSettings.ParametersEffects.Wisdom - ItemInEquipmentOnSlot.ParametersEffects.Wisdom;
                        if (Difference > 0)
                        {
                            EffectWisdom.text += " (<color=green>+" + Difference + "</color>)";
                        }
                        else if (Difference < 0)
                        {
                            EffectWisdom.text += " (<color=red>" + Difference + "</color>)";
                        }
                    }
                }
                else
                {
                    // Non-gear items hide all five stat rows, so rows from a previously shown gear
                    // item are not left visible.
                    EffectStrength.transform.parent.gameObject.SetActive(false);
                    EffectDexterity.transform.parent.gameObject.SetActive(false);
                    EffectLuck.transform.parent.gameObject.SetActive(false);
                    EffectStamina.transform.parent.gameObject.SetActive(false);
                    EffectWisdom.transform.parent.gameObject.SetActive(false);
                }
                // Shown only after every field is filled, so the panel never appears half-updated.
                gameObject.SetActive(true);
            }
            else
            {
                // Close
                gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Drops one of this item through InventoryMain. The shared lock makes a repeat click, on
        /// this or any other panel, do nothing until LateUpdate releases it.
        /// </summary>
        public void DropItem()
        {
            if (ActiveFrame)
            {
                return;
            }
            ActiveFrame = true;
            InventorySystem.InventoryMain.DropItem(ItemElement.ItemID, 1);
        }
        /// <summary>
        /// Equips this item through InventoryMain under the same shared lock.
        /// </summary>
        public void EquipItem()
        {
            if (ActiveFrame)
            {
                return;
            }
            ActiveFrame = true;
            InventorySystem.InventoryMain.EquipItem(ItemElement.ItemID);
        }

        /// <summary>
        /// Buying passes only the item ID to CityShopMain, under the shared lock.
        /// </summary>
        public void BuyItem()
        {
            if (ActiveFrame)
            {
                return;
            }
            ActiveFrame = true;
            CityShop.CityShopMain.BuyItem(ItemElement.ItemID);
        }

        /// <summary>
        /// Selling likewise passes only the item ID to CityShopMain, under the shared lock.
        /// </summary>
        public void SellItem()
        {
            if (ActiveFrame)
            {
                return;
            }
            ActiveFrame = true;
            CityShop.CityShopMain.SellItem(ItemElement.ItemID);
        }
    }
}
