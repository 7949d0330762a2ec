// The town scene's shop and inventory part: the shop list, the inventory list, the equipment screen
// and their item rows. Each list has its own row template (inactive), whose detail panel points back
// at the row, so a cloned row opens its own panel; each stat of a panel sits in its own row object,
// which the panel hides when the stat is 0.
using CityShop.UI;
using InventorySystem.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void TownShop()
        {
            var shop = Add<CityShopUIUpdater>("Shop");
            shop.ItemPrefab = ShopItemRow(shop.transform, "ShopItem", true);

            var inventory = Add<UIUpdater>("Inventory");
            inventory.ItemPrefab = ShopItemRow(inventory.transform, "InventoryItem", false);

            var equipment = Add<UIEquipmentUpdater>("Equipment");
            var description = ShopChild<UIEquipmentDescription>(equipment.transform, "Description");
            description.gameObject.SetActive(false);
            description.UIUpdater = equipment;
            ShopStatRows(description);
            equipment.Description = description.gameObject;
        }

        /// <summary>
        /// An inactive row template under the list, with its hidden detail panel.
        /// </summary>
        static UIItemElement ShopItemRow(Transform list, string name, bool isShop)
        {
            var row = ShopChild<UIItemElement>(list, name);
            row.gameObject.SetActive(false);
            var info = ShopChild<UIItemAdditional>(row.transform, "AdditionalInfo");
            info.gameObject.SetActive(false);
            info.isShop = isShop;
            info.ItemElement = row;
            ShopStatRows(info);
            row.AdditionalElement = info;
            return row;
        }

        /// <summary>
        /// The panel's stat Texts (fields Effect + stat), each in its own row object.
        /// </summary>
        static void ShopStatRows(Component panel)
        {
            foreach (string stat in new[] { "Strength", "Dexterity", "Luck", "Stamina", "Wisdom" })
            {
                var row = new GameObject(stat);
                row.transform.SetParent(panel.transform, false);
                panel.GetType().GetField("Effect" + stat).SetValue(panel, ShopChild<Text>(row.transform, "Effect" + stat));
            }
        }

        static T ShopChild<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
