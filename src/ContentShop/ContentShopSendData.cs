/*
 * Plain field bag for content shop data: server hash, version, state, product string, reward type
 * and amount.
 */
using UnityEngine;

namespace ContentShop
{
    public class ContentShopSendData
    {
        public string ServerHashCode;
        public string Version;
        public int State;
        public string Product;
        public ContentShopMain.RewardTypeEnum Reward;
        public int RewValue;
    }
}
