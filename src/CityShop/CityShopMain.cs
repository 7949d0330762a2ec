/*
 * Performs shop trades against the player's saved character data. BuyItem finds the town whose
 * DistanceFromStart equals the player's and checks that the item is stocked there and affordable.
 * It then adds the item to the inventory, deducts the coins, refreshes the owned count on the
 * matching row in CityShopUIUpdater's static pool, saves, and reports a TownShop metric event.
 * SellItem pays half of the item's base cost, drops one unit, saves, and reports in the same way.
 */
using System.Collections.Generic;
using ChatSystem;
using UnityEngine;
using ResourcesLoader;
using Characters;
using global::CityShop.UI;
using InventorySystem;
using InventorySystem.Classes;
using UI;

namespace CityShop
{
    public class CityShopMain
    {
        public static CityShopUIUpdater UpdateForUI = null;

        /// <summary>
        /// Every check returns silently, so a refused purchase leaves coins, inventory and the save
        /// untouched.
        /// </summary>
        public static void BuyItem(int ItemID)
        {
            //Если такого товара нет- выходим
            if (!AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(ItemID)) { return; }

            // Takes the ID of the first city whose DistanceFromStart equals the player's and stops
            // the loop there; with none, CityID stays 0.
            int CityID = 0;
            //Определяем город
            for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++)
            {
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart == AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                {
                    CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
                    break;
                }
            }

            //Если не нашли--выходим
            if (CityID == 0) { return; }

            if (!AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityID].ItemsInShopDictinary.ContainsKey(ItemID))
            {
                return;
            }

            // The price comes from this city's stock list, not the global item table; coins equal
            // to the price are enough, so 30 coins buy a 30-coin item and leave 0.
            int ItemCost = AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityID].ItemsInShopDictinary[ItemID].Cost;
            //Проверка на цену покупки
            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins < ItemCost) { return; }


            //Покупка

            //Добавляем предмет в рюкзак
            InventoryMain.AddItem(ItemID, 1);

            //Отнимаем ценник за предмет
            CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins -= ItemCost;

            //Если нужно--обновить UI счётчик предмета
            if (CityShopUIUpdater.ItemElementsPool.ContainsKey(ItemID))
            {
                // Read after AddItem, so the row shows a count that includes the unit just bought;
                // it shows 0 if the inventory has no entry.
                int ItemCount = 0;
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(ItemID))
                {
                    ItemCount = CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[ItemID].ItemCount;
                }

                CityShopUIUpdater.ItemElementsPool[ItemID].AdditionalElement.YouHaveValue.text = ItemCount.ToString();
            }

            //Сохраняем настройки локально!
            CharactersStorage.SaveLocalCharParameters(false);

            //Метрика
            Dictionary<string, object> par = new Dictionary<string, object>();
            par.Add("Buy", "item_id_" + ItemID);
            AppMetricaStratum.am_Stratum.Event("TownShop", par);
        }

        /// <summary>
        /// Example: selling an item whose base ItemCost is 40 credits 20 coins per unit.
        /// </summary>
        public static void SellItem(int ItemID)
        {
            //Если такого товара нет- выходим
            if (!AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(ItemID)) { return; }

            //Если такого предмета у нас нет- выходим
            if (!CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(ItemID))
            {
                return;
            }

            //Если количество клиента отрицательное, на всякий случай сразу удаляем этот предмет
            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[ItemID].ItemCount <= 0)
            {
                // A stack of zero or fewer units is deleted, and the call ends without paying.
                CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.Remove(ItemID);
                return;
            }

            //Зачисляем клиенту деньги
            int SellPrice = Mathf.RoundToInt(AppSettings.SettingsGlobal.Instance.ItemsDictionary[ItemID].ItemCost / 2);

            // Coins are credited before the unit is dropped, and the result is saved only after
            // both steps.
            CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins += SellPrice;

            //Выбрасываем один предмет из рюкзака
            InventoryMain.DropItem(ItemID, 1);

            //Сохраняем настройки локально!
            CharactersStorage.SaveLocalCharParameters(false);

            //Метрика
            Dictionary<string, object> par = new Dictionary<string, object>();
            par.Add("Sell", "item_id_" + ItemID);
            AppMetricaStratum.am_Stratum.Event("TownShop", par);
        }

    }
}
