/*
 * Drives the town scene's shop, inventory and equipment screens through their UI objects and
 * checks the hero's parameters, the saved prefs and the analytics reports. Each test opens a
 * GameRun in a using block and gives a new hero in the first town a coin amount through InTown. It
 * then opens a row's panel with ShopPanel or InventoryPanel, which open the list, expand the row
 * and let frames pass. The waits matter because the buttons share a lock, so a tap too soon after
 * another is ignored. Reported steps frames until a matching analytics event arrives, and both
 * lists keep their rows in static pools keyed by item id.
 */
using System.Linq;
using AppSettings;
using Characters;
using Characters.Generator;
using CityShop.UI;
using InventorySystem;
using InventorySystem.UI;
using UnityEngine;
using Xunit;
using static Characters.Parameters.ParametersClass;

namespace Game.Tests
{
    /// <summary>
    /// Town (scene 2): the shop, the inventory and the equipment screen, tapped as a player would.
    /// City 1 (DistanceFromStart 0) stocks 11 Health Potion (500), 1 Leather Cap (2000, helmet,
    /// Stamina +1), ...; item 6 Iron Helmet has Stamina +3. HealthModify is 100.
    /// </summary>
    public class TownShopTests
    {
        /// <summary>
        /// A new hero in city 1, with these coins.
        /// </summary>
        static Parameters InTown(GameRun run, int coins)
        {
            run.NewHeroInTown();
            // The same Parameters object the game code changes, so assertions made on it later see
            // buys, sells and equips.
            Parameters hero = CharactersStorage.Instance.PlayerCharParams.CharParametes;
            hero.Coins = coins;
            return hero;
        }

        /// <summary>
        /// Lets the buttons' shared lock (about six frames) run out.
        /// </summary>
        static void Frames()
        {
            // The tests rely on 0.2 seconds of engine time outlasting the lock, so the next tap
            // counts.
            EngineHost.RunFor(0.2f);
        }

        static int Count(Parameters hero, int id)
        {
            // Returns 0 for an id missing from the inventory dictionary instead of throwing, so a
            // sold or never-owned item can be checked.
            return hero.InventroryItems.ContainsKey(id) ? hero.InventroryItems[id].ItemCount : 0;
        }

        /// <summary>
        /// Opens the list and the row's panel, and looks at it a moment before tapping.
        /// </summary>
        static UIItemAdditional ShopPanel(int id)
        {
            // OpenShop fills the static pool first. Indexing by id then needs the item to be in
            // the current city's stock, or the lookup throws.
            Object.FindObjectOfType<CityShopUIUpdater>().OpenShop();
            return Open(CityShopUIUpdater.ItemElementsPool[id]);
        }

        static UIItemAdditional InventoryPanel(int id)
        {
            Object.FindObjectOfType<UIUpdater>().OpenInventory();
            return Open(UIUpdater.ItemElementsPool[id]);
        }

        static UIItemAdditional Open(UIItemElement row)
        {
            // This call toggles, so calling Open on a row whose panel is already open would close
            // it.
            row.AdditionalElement.OpenCloseAdditionalInfo();
            Frames();
            return row.AdditionalElement;
        }

        /// <summary>
        /// am_Stratum hands its queued events to the analytics stand-in, here one a frame (earlier
        /// runs may have left events in its static queue).
        /// </summary>
        static bool Reported(string name, string json)
        {
            // A zero timer makes am_Stratum send without waiting. The loop stops at the first
            // match or after 2000 frames of 1/60 s, about 33 seconds. Matching both the name and
            // the exact JSON keeps stale events from counting, and a false result lets the
            // too-few-coins test check that nothing was reported.
            Object.FindObjectOfType<AppMetricaStratum.am_Stratum>().SendingTimer = 0f;
            for (int i = 0; i < 2000 && !AppMetrica.Reports.Exists(r => r.Name == name && r.Json == json); i++)
            {
                EngineHost.Frame(1f / 60);
            }
            return AppMetrica.Reports.Exists(r => r.Name == name && r.Json == json);
        }

        [Fact]
        public void BuyingWithEnoughCoinsAddsTheItemAndTakesTheCoins()
        {
            using (var run = new GameRun())
            {
                Parameters hero = InTown(run, 2600);
                Object.FindObjectOfType<CityShopUIUpdater>().OpenShop();
                Assert.Equal(6, CityShopUIUpdater.ItemElementsPool.Count);
                UIItemElement row = CityShopUIUpdater.ItemElementsPool[1];
                Assert.True(row.gameObject.activeInHierarchy);
                Assert.Equal("Leather Cap", row.ItemName.text);
                // The counter shows the price in hundreds: 2000 coins reads "20".
                Assert.Equal("20", row.Counter.text);

                UIItemAdditional panel = ShopPanel(1);
                Assert.True(panel.gameObject.activeSelf);
                Assert.Equal("Helmet", panel.TypeValue.text);
                Assert.True(panel.BuyButton.activeSelf);
                panel.BuyItem();

                // 2600 minus the cap's 2000 leaves 600.
                Assert.Equal(600, hero.Coins);
                Assert.Equal(1, Count(hero, 1));
                Assert.Equal("1", panel.YouHaveValue.text);
                // The buy is saved at once into the hero's JSON in prefs.
                Assert.Contains("\"ID\":1,", PlayerPrefsLoader.GetString("Character_Parameters"));
                Assert.True(Reported("TownShop", "{\"Buy\":\"item_id_1\"}"));
            }
        }

        [Fact]
        public void BuyingWithTooFewCoinsChangesNothing()
        {
            using (var run = new GameRun())
            {
                Parameters hero = InTown(run, 1999);
                UIItemAdditional panel = ShopPanel(1);
                // 1999 is one short of 2000, so the price turns red and the Buy button is hidden.
                // BuyItem is still called directly to show the purchase itself is refused.
                Assert.Equal("<color=red>20</color>", panel.ItemElement.Counter.text);
                Assert.False(panel.BuyButton.activeSelf);
                panel.BuyItem();
                Frames();

                Assert.Equal(1999, hero.Coins);
                Assert.Equal(0, Count(hero, 1));
                Assert.False(Reported("TownShop", "{\"Buy\":\"item_id_1\"}"));

                // Away from every town's distance the shop lists nothing and sells nothing.
                hero.Coins = 5000;
                // Distance 150 matches no town's DistanceFromStart.
                hero.DistanceFromStart = 150;
                Object.FindObjectOfType<CityShopUIUpdater>().OpenShop();
                Assert.Empty(CityShopUIUpdater.ItemElementsPool);
                // Calls the shop's logic directly, past the UI, with enough coins.
                CityShop.CityShopMain.BuyItem(11);
                Assert.Equal(0, Count(hero, 11));
            }
        }

        [Fact]
        public void SellingPaysHalfThePriceAndHidesTheLastOne()
        {
            using (var run = new GameRun())
            {
                Parameters hero = InTown(run, 2000);
                ShopPanel(1).BuyItem();
                Frames();
                Assert.Equal(0, hero.Coins);

                UIItemAdditional panel = InventoryPanel(1);
                // Selling pays half the price: 2000 / 2 = 1000 back to a hero who had 0.
                panel.SellItem();

                Assert.Equal(1000, hero.Coins);
                Assert.Equal(0, Count(hero, 1));
                // The last copy gone, the inventory row is hidden, not left showing zero.
                Assert.False(panel.ItemElement.gameObject.activeSelf);
                Assert.True(Reported("TownShop", "{\"Sell\":\"item_id_1\"}"));

                // The shop's panel for it, closed and opened again, shows none owned.
                UIItemAdditional shop = CityShopUIUpdater.ItemElementsPool[1].AdditionalElement;
                // The panel is still open from ShopPanel(1): the first toggle closes it, the
                // second reopens it and refreshes YouHaveValue.
                shop.OpenCloseAdditionalInfo();
                shop.OpenCloseAdditionalInfo();
                Assert.Equal("0", shop.YouHaveValue.text);
            }
        }

        [Fact]
        public void EquippingWearsTheItemReturnsTheOldOneAndRecomputesHealth()
        {
            using (var run = new GameRun())
            {
                Parameters hero = InTown(run, 0);
                // Items are added straight to the inventory, so the hero needs no coins.
                InventoryMain.AddItem(1);
                InventoryMain.AddItem(6);
                InventoryPanel(1).EquipItem();
                Frames();
                Assert.Equal(1, hero.Equipment.Helmet);
                Assert.Equal(0, Count(hero, 1));
                // Equipping the only copy removes the id from the pool altogether, not just hides
                // its row.
                Assert.False(UIUpdater.ItemElementsPool.ContainsKey(1));
                // A potion takes the row the cap left: its panel shows no stat rows.
                InventoryMain.AddItem(11);
                UIItemAdditional potion = UIUpdater.ItemElementsPool[11].AdditionalElement;
                // The reused row's panel may still be open from the cap, so it is closed first and
                // the next toggle opens it fresh.
                if (potion.gameObject.activeSelf)
                    potion.OpenCloseAdditionalInfo();
                potion.OpenCloseAdditionalInfo();
                // Each stat row is the parent of its effect text, so the parent's active state
                // shows whether the row is listed.
                Assert.False(potion.EffectStamina.transform.parent.gameObject.activeSelf);

                // The Iron Helmet beside the worn cap: Stamina +3, two more than the cap.
                UIItemAdditional panel = InventoryPanel(6);
                // The panel shows the item's own +3, then the difference from the worn cap's +1: 3
                // − 1 = 2.
                Assert.Equal("<color=green>+3</color> (<color=green>+2</color>)", panel.EffectStamina.text);
                Assert.False(panel.EffectStrength.transform.parent.gameObject.activeSelf);
                panel.EquipItem();

                Assert.Equal(6, hero.Equipment.Helmet);
                // The swap sends the cap back to the inventory and shows its row again.
                Assert.Equal(1, Count(hero, 1));
                Assert.True(UIUpdater.ItemElementsPool[1].gameObject.activeSelf);
                // Health is rebuilt from base Stamina plus the helmet's 3, times HealthModify 100;
                // for a base of 5 that is 800.
                Assert.Equal((hero.Stamina + 3) * SettingsGlobal.Instance.HealthModify, hero.Health);
            }
        }

        [Fact]
        public void DroppingTakesOneAndIgnoresASecondTapInTheSameMoment()
        {
            using (var run = new GameRun())
            {
                Parameters hero = InTown(run, 0);
                InventoryMain.AddItem(11, 3);
                UIItemAdditional panel = InventoryPanel(11);
                Assert.Equal("3", panel.ItemElement.Counter.text);

                // The second tap falls inside the shared lock and is ignored, so 3 becomes 2, not
                // 1.
                panel.DropItem();
                panel.DropItem();
                Assert.Equal(2, Count(hero, 11));
                Assert.Equal("2", panel.ItemElement.Counter.text);
                Frames();
                // After the lock runs out, a tap counts again: 2 becomes 1.
                panel.DropItem();
                Assert.Equal(1, Count(hero, 11));
            }
        }

        [Fact]
        public void RemovingFromASlotPutsTheItemBackAndUndressesTheModel()
        {
            using (var run = new GameRun())
            {
                Parameters hero = InTown(run, 0);
                InventoryMain.AddItem(6);
                InventoryMain.EquipItem(6);
                var equipment = Object.FindObjectOfType<UIEquipmentUpdater>();
                equipment.OpenEquipment();
                Assert.True(equipment.HelmetImage.enabled);
                // The test takes the last GeneratorUpdater found as the hero's model, whose recipe
                // mirrors the worn equipment.
                GeneratorUpdater model = Object.FindObjectsOfType<GeneratorUpdater>().Last();
                Assert.Equal(6, model.Recipe.Equipment.Helmet);

                // The include-inactive overload is needed because the description panel stays
                // inactive until OpenPanel.
                var description = (UIEquipmentDescription)Object.FindObjectsOfType(typeof(UIEquipmentDescription), true)[0];
                description.OpenPanel("helmet");
                Assert.True(description.gameObject.activeSelf);
                Assert.Equal("60", description.CostValue.text);
                Assert.Equal("<color=green>+3</color>", description.EffectStamina.text);
                // Emptying the slot must clear it, return the item, hide the slot's image and
                // undress the model's recipe.
                description.RemoveFromSlot();

                Assert.Equal(0, hero.Equipment.Helmet);
                Assert.Equal(1, Count(hero, 6));
                Assert.False(equipment.HelmetImage.enabled);
                Assert.Equal(0, model.Recipe.Equipment.Helmet);
            }
        }

        /// <summary>
        /// The lists' row pools are static: a second visit meets the first one's destroyed rows.
        /// </summary>
        [Fact]
        public void ASecondVisitListsAfresh()
        {
            using (var run = new GameRun())
            {
                InTown(run, 500);
                InventoryMain.AddItem(1);
                // Opening both lists fills both static pools before the scene is loaded again.
                Object.FindObjectOfType<UIUpdater>().OpenInventory();
                ShopPanel(11);
                run.GoTo(2);

                UIItemAdditional panel = ShopPanel(11);
                // All six shop rows are live again, so the destroyed rows from the first visit
                // were replaced.
                Assert.Equal(6, CityShopUIUpdater.ItemElementsPool.Values.Count(r => r.gameObject.activeInHierarchy));
                // 500 coins buy exactly one potion at 500.
                panel.BuyItem();
                Assert.Equal("1", panel.YouHaveValue.text);
                Assert.Equal("Leather Cap", InventoryPanel(1).ItemElement.ItemName.text);
                Assert.True(UIUpdater.ItemElementsPool[11].gameObject.activeInHierarchy);
            }
        }
    }
}
