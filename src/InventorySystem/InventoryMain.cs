/*
 * Changes the player's inventory and equipment held in
 * CharactersStorage.Instance.PlayerCharParams.CharParametes. InventroryItems maps an item id to
 * its ServerItemClass, and InvItemsList is rebuilt from its values after each add or drop so the
 * two stay in step. UpdateForUI, when set, is told each new count. EquipItem puts gear into its
 * slot, returns the old item through AddItem, removes one of the new one through DropItem, and in
 * the scene at build index 2 recomputes Health from stamina.
 */
using System.Collections.Generic;
using UnityEngine;
using Characters;
using static Characters.Parameters.ParametersClass.Parameters;
using InventorySystem.Classes;
using InventorySystem.UI;
using UnityEngine.SceneManagement;

namespace InventorySystem
{
    public class InventoryMain
    {
        /// <summary>
        /// May be null; the UI notices are then skipped.
        /// </summary>
        public static UIUpdater UpdateForUI = null;

        /// <summary>
        /// An id the player doesn't hold does nothing. The UI gets the new count before an entry at
        /// zero or below is removed; for example, holding 3 and dropping 5 reports -2 and then
        /// removes the item.
        /// </summary>
        public static void DropItem (int ItemID, int count = 1 )
        {
            if(CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(ItemID))
            {
                CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[ItemID].ItemCount -= count;
                if (UpdateForUI != null)
                {
                    UpdateForUI.DropItem(ItemID, CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[ItemID].ItemCount);
                }

                if(CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[ItemID].ItemCount <= 0)
                {
                    CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.Remove(ItemID);
                }
                
                // Rebuilt in the dictionary's enumeration order after the possible removal.
                CharactersStorage.Instance.PlayerCharParams.CharParametes.InvItemsList.Clear();
                foreach (KeyValuePair<int, ServerItemClass> pair in CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems)
                {
                    CharactersStorage.Instance.PlayerCharParams.CharParametes.InvItemsList.Add(pair.Value);
                }

                //сохраним
                CharactersStorage.SaveLocalCharParameters(false);
            }
        }

        /// <summary>
        /// Ids missing from ItemsDictionary are ignored. A new id gets an entry with count, and a
        /// known id has count added. This method doesn't call SaveLocalCharParameters.
        /// </summary>
        public static void AddItem (int ItemID, int count = 1)
        {
            if(AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(ItemID))
            {
                if(!CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(ItemID))
                {
                    ServerItemClass NewItem = new ServerItemClass();
                    NewItem.ID = ItemID;
                    NewItem.ItemCount = count;
                    CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.Add(ItemID, NewItem);
                }
                else
                {
                    CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[ItemID].ItemCount += count;
                }

                CharactersStorage.Instance.PlayerCharParams.CharParametes.InvItemsList.Clear();
                foreach (KeyValuePair<int, ServerItemClass> pair in CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems)
                {
                    CharactersStorage.Instance.PlayerCharParams.CharParametes.InvItemsList.Add(pair.Value);
                }

                // The UI is told the total count after the list is rebuilt.
                if (UpdateForUI != null)
                {
                    UpdateForUI.AddItem(ItemID, CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[ItemID].ItemCount);
                }
            }
        }

        public static void EquipItem (int ItemID)
        {
            //нет такого предмета у игрока, выходим
            if(!CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(ItemID))
            {
                return;
            }

            // The indexer throws if an item the player holds is missing from ItemsDictionary.
            ItemTypeClass ItemType = AppSettings.SettingsGlobal.Instance.ItemsDictionary[ItemID].ItemType;

            // Only gear fills a slot; other items stay in the inventory.
            if(ItemType == ItemTypeClass.Junk || ItemType == ItemTypeClass.Ingredient || ItemType == ItemTypeClass.Consumable)
            {
                return;
            }

            //предмет не имеет категорию, выходим
            if(ItemType == ItemTypeClass.None)
            {
                return;
            }
            
            // 0 means an empty slot; types other than the five listed leave it 0.
            int ItemInEquip = 0;
            if(ItemType == ItemTypeClass.Armour) { ItemInEquip = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour; }
            if(ItemType == ItemTypeClass.Gloves) { ItemInEquip = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves; }
            if(ItemType == ItemTypeClass.Helmet) { ItemInEquip = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet; }
            if(ItemType == ItemTypeClass.Shoes) { ItemInEquip = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes; }
            if(ItemType == ItemTypeClass.Weapon) { ItemInEquip = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon; }

            // The old item goes back before the new one is dropped. Equipping the id already in
            // its slot, for example weapon 7 again, adds one 7 and then drops one, so the count
            // doesn't change.
            if(ItemInEquip > 0)
            {
                AddItem(ItemInEquip);
            }

            if(ItemType == ItemTypeClass.Armour) { CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour = ItemID; }
            if(ItemType == ItemTypeClass.Gloves) { CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves = ItemID; }
            if(ItemType == ItemTypeClass.Helmet) { CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet = ItemID; }
            if(ItemType == ItemTypeClass.Shoes) { CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes = ItemID; }
            if(ItemType == ItemTypeClass.Weapon) { CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon = ItemID; }

            // Removes one unit of the new item; DropItem also saves, so this runs after the slot
            // is set.
            DropItem(ItemID);

            //Уже в игре, пересчитываем здоровье

            if(SceneManager.GetActiveScene().buildIndex == 2)
            {
                // Health = (base Stamina + the Stamina effect of each equipped item found in
                // ItemsDictionary) × HealthModify; for example, 10 + armour 5 + weapon 3 with
                // HealthModify 10 gives 180.
                int TempStamina = CharactersStorage.Instance.PlayerCharParams.CharParametes.Stamina;
                
                // A slot value of 0 is skipped, and an id missing from ItemsDictionary adds
                // nothing.
                if(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour != 0)
                {
                    if(AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour))
                    {
                        TempStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour].ParametersEffects.Stamina;
                    }
                }

                if(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves != 0)
                {
                    if(AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves))
                    {
                        TempStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves].ParametersEffects.Stamina;
                    }
                }

                if(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet != 0)
                {
                    if(AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet))
                    {
                        TempStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet].ParametersEffects.Stamina;
                    }
                }

                if(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes != 0)
                {
                    if(AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes))
                    {
                        TempStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes].ParametersEffects.Stamina;
                    }
                }

                if(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon != 0)
                {
                    if(AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon))
                    {
                        TempStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon].ParametersEffects.Stamina;
                    }
                }

                CharactersStorage.Instance.PlayerCharParams.CharParametes.Health = TempStamina * AppSettings.SettingsGlobal.Instance.HealthModify;
            }
        }
    }
}
