// The town's ads and content shop: the rewarded-ads panel, the bonuses it gives (the road holds
// them too), and the shop of store products with one row each. The store listener itself
// (ContentShopMain) is made with the game in scene 0, by ContentShop below.
using System.Collections.Generic;
using ADS.UI;
using ContentShop;
using ContentShop.UI;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static partial void TownAds()
        {
            AdsPanel();
            // Panels start closed: shrunk and see-through until opened.
            var shop = Add<ContentShopUI>("ContentShop");
            shop.Trans = shop.transform;
            shop.Canvas = shop.gameObject.AddComponent<CanvasGroup>();
            shop.Trans.localScale = Vector3.zero;
            shop.Canvas.alpha = 0;
            foreach (var product in Products())
            {
                var row = new GameObject(product.IAPID).AddComponent<ContentShopItem>();
                row.transform.SetParent(shop.transform);
                // A row dims itself through its CanvasGroup once its marker says bought.
                row.gameObject.AddComponent<CanvasGroup>();
                row.IAPID = product.IAPID;
                if (product.Reward == ContentShopMain.RewardTypeEnum.DisableAds)
                {
                    row.CheckIfPurchased.Enable = true;
                    row.CheckIfPurchased.PrefsName = "Disable_Ads";
                    row.CheckIfPurchased.Value = 1;
                }
            }
        }

        /// <summary>
        /// The rewarded-ads panel (its Start loads the ads data), closed until opened, and the
        /// bonuses it gives; the town and the road hold both.
        /// </summary>
        static void AdsPanel()
        {
            var ads = Add<ADSUIUpdater>("ADSMenu");
            ads.Canvas = Closed(ads, out ads.Trans);
            Add<ADSUIBonuses>("ADSBonuses");
        }

        /// <summary>
        /// The products on sale: the store is asked for these ids, and the shop rows show them.
        /// </summary>
        static List<ContentShopMain.ContentClass> Products()
        {
            return new List<ContentShopMain.ContentClass>
            {
                new ContentShopMain.ContentClass { IAPID = "no_ads", Reward = ContentShopMain.RewardTypeEnum.DisableAds },
                new ContentShopMain.ContentClass { IAPID = "coins_5000", Reward = ContentShopMain.RewardTypeEnum.Coins, RewValue = 500000 },
                new ContentShopMain.ContentClass { IAPID = "emeralds_20", Reward = ContentShopMain.RewardTypeEnum.Emeralds, RewValue = 20 },
            };
        }

        /// <summary>
        /// The Unity Purchasing listener, made with the game (scene 0) and kept for its whole run.
        /// </summary>
        public static void ContentShop(GameObject services)
        {
            services.AddComponent<ContentShopMain>().Content = Products();
        }
    }
}
