using System;
using System.IO;
using System.Linq;
using ADS;
using ADS.UI;
using AppSettings;
using Characters;
using ContentShop;
using ContentShop.UI;
using MiniWindows;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The town's rewarded ads, the interstitial, the in-house ad and the content shop, through the
    /// ad and store stand-ins and the server stand-in.
    /// </summary>
    public class AdsTests
    {
        /// <summary>
        /// A new hero in the town.
        /// </summary>
        static GameRun Town()
        {
            var run = new GameRun();
            run.NewHeroInTown();
            return run;
        }

        static Characters.Parameters.ParametersClass.Parameters Hero()
        {
            return CharactersStorage.Instance.PlayerCharParams.CharParametes;
        }

        /// <summary>
        /// What is printed while it is open (the stand-ins print what leaves the app).
        /// </summary>
        sealed class Printed : IDisposable
        {
            /// <summary>
            /// The previous writer is kept so Dispose can restore it; every test opens Printed in a
            /// using block, so later tests print to the real console again.
            /// </summary>
            readonly TextWriter old = Console.Out;
            readonly StringWriter text = new StringWriter();

            public Printed()
            {
                // Writes go through a synchronized wrapper, so text printed from any thread lands
                // in the one buffer.
                Console.SetOut(TextWriter.Synchronized(text));
            }

            public override string ToString()
            {
                lock (text)
                    return text.ToString();
            }

            public void Dispose()
            {
                Console.SetOut(old);
            }
        }

        [Fact]
        public void RewardedAdsGrantTheirBonuses()
        {
            using (var run = Town())
            {
                var ui = UnityEngine.Object.FindObjectOfType<ADSUIUpdater>();
                var bonuses = UnityEngine.Object.FindObjectOfType<ADSUIBonuses>();
                int limit = SettingsGlobal.Instance.AdsRewardedLimit;
                ui.OpenADSMenu();
                EngineHost.RunFor(0.2f);
                Assert.Equal(1f, ui.Canvas.alpha);
                Assert.Equal(Vector3.one, ui.Trans.localScale);
                Assert.Equal(limit.ToString(), ui.Counter.text);

                // The four ads below add 5000 coins and 2 mana between them, and each spends one
                // from the quota: with a limit of 10 the counter then reads "6".
                int coins = Hero().Coins, mana = Hero().Mana;
                ui.ShowAdsMoney();
                ui.ShowAdsSpeed();
                ui.ShowAdsCoins();
                ui.ShowAdsRedEmeralds();
                EngineHost.Frame(0.02f);
                Assert.Equal((limit - 4).ToString(), ui.Counter.text);
                Assert.Equal(coins + 5000, Hero().Coins);
                Assert.Equal(mana + 2, Hero().Mana);
                Assert.True(ui.MoneyAdsButton.interactable);
                Assert.False(ui.Loading.activeSelf);
                Assert.Equal("+" + SettingsGlobal.Instance.AdBonus + "%", bonuses.CoinsText.text);
                Assert.True(bonuses.SpeedObject.activeSelf);
                Assert.Equal((mana + 2).ToString(), bonuses.RedEmeraldsText.text);

                // The arena ticket's ad: the delegate runs, the rewarded quota is not spent.
                int called = 0;
                // CallDelegate runs the given action without spending the quota. MoneyRewards
                // stays at 1, from the single ShowAdsMoney above.
                ADSMain.ShowAd(ADSMain.RewardedTypesClass.CallDelegate, () => called++);
                Assert.Equal(1, called);
                Assert.Equal(limit - 4, ADSMain.ADSData.ShowsQuota);
                Assert.Equal(1, ADSMain.ADSData.MoneyRewards);

                ui.CloseADSMenu();
                EngineHost.RunFor(0.2f);
                Assert.Equal(0f, ui.Canvas.alpha);
                // The quota is saved as JSON under the "ADSData" key, so it outlives the panel.
                Assert.Contains("\"ShowsQuota\":" + (limit - 4), PlayerPrefsLoader.GetString("ADSData"));

                // The app is closed straight after (a second past the server's copy, so the next
                // start keeps the local one): the next start still has the ad's coins.
                EngineHost.RunUntil(() => false, 1.1f);
                // Focus loss and quit come before Restart, as when the app is closed. The coins
                // read after scene 2 is reached come from what was saved then.
                EngineHost.ApplicationFocus(false);
                EngineHost.ApplicationQuit();
                run.Restart();
                run.Load(0);
                run.WaitForScene(2);
                Assert.Equal(coins + 5000, Hero().Coins);
            }
        }

        [Fact]
        public void ExhaustedQuotaGrantsNothingUntilTheHourHasPassed()
        {
            using (var run = Town())
            {
                var ui = UnityEngine.Object.FindObjectOfType<ADSUIUpdater>();
                int limit = SettingsGlobal.Instance.AdsRewardedLimit;
                // Each of the limit rewards spends one from the quota, leaving it at 0 and
                // MoneyRewards at limit.
                for (int i = 0; i < limit; i++)
                    ui.ShowAdsMoney();
                Assert.Equal(0, ADSMain.ADSData.ShowsQuota);
                Assert.Equal(limit, ADSMain.ADSData.MoneyRewards);

                // One past the quota grants nothing: MoneyRewards does not grow.
                ui.ShowAdsMoney();
                Assert.Equal(limit, ADSMain.ADSData.MoneyRewards);
                ui.OpenADSMenu();
                Assert.Equal("0", ui.Counter.text);
                // The description shows the time left until the quota refills. It is just under
                // the hour because the cycle started moments ago.
                Assert.Equal(TranslationEngine.Instance.Trans["UI_ADS_Text2"].Replace("{Time}", "0:59"), ui.Description.text);

                // An hour after the cycle's first reward the quota is full again, and the bonuses
                // start over with the next reward.
                ADSMain.ADSData.StartCycle = DateTime.UtcNow.AddMinutes(-61).ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat);
                ui.OpenADSMenu();
                Assert.Equal(limit.ToString(), ui.Counter.text);
                ui.ShowAdsMoney();
                Assert.Equal(limit - 1, ADSMain.ADSData.ShowsQuota);
                Assert.Equal(1, ADSMain.ADSData.MoneyRewards);

                // Used up again and an hour later, a reward that comes without the panel reopening
                // opens the new cycle too; the daily counts are kept.
                for (int i = 1; i < limit; i++)
                    ui.ShowAdsMoney();
                // The daily counts get values of their own so the asserts below can show that a
                // new cycle leaves them alone.
                ADSMain.ADSData.uAdsView = 3;
                ADSMain.ADSData.dBonusPerDay = 2;
                ADSMain.ADSData.StartCycle = DateTime.UtcNow.AddMinutes(-61).ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat);
                ADSMain.ShowAd(ADSMain.RewardedTypesClass.Speed);
                // A quota of limit - 1 means it refilled and this reward spent one. MoneyRewards
                // back at 0 shows that the bonus counts restarted.
                Assert.Equal(limit - 1, ADSMain.ADSData.ShowsQuota);
                Assert.Equal(0, ADSMain.ADSData.MoneyRewards);
                Assert.Equal(1, ADSMain.ADSData.SpeedRewards);
                Assert.Equal(3, ADSMain.ADSData.uAdsView);
                Assert.Equal(2, ADSMain.ADSData.dBonusPerDay);
            }
        }

        [Fact]
        public void InterstitialOnEveryAdsChanceThTownEntryUnlessAdsAreOff()
        {
            using (var run = Town())
            using (var printed = new Printed())
            {
                // Splitting on the phrase gives one more piece than there are occurrences: two
                // "interstitial shown" lines give three pieces, so 2.
                Func<int> shown = () => printed.ToString().Split("interstitial shown").Length - 1;
                int chance = SettingsGlobal.Instance.AdsChance;
                // The tutorial's first step blocks the first entry; the next is the first since
                // launch that asks, which shows none.
                TutorialSystem.TutorialSystemUpdater.Instance.CloseStep();
                run.GoTo(3);
                run.GoTo(2);
                Assert.Equal(0, shown());
                // The loop makes 2 * chance + 1 entries, and entry / chance + 1 rises by one every
                // chance entries. With chance 3, entries 0 to 2 expect 1, 3 to 5 expect 2 and 6
                // expects 3.
                for (int entry = 0; entry <= 2 * chance; entry++)
                {
                    run.GoTo(3);
                    run.GoTo(2);
                    Assert.Equal(entry / chance + 1, shown());
                }

                // This key is the one the no_ads purchase sets in the shop test.
                PlayerPrefsLoader.SetInt("Disable_Ads", 1);
                for (int entry = 0; entry < chance; entry++)
                {
                    run.GoTo(3);
                    run.GoTo(2);
                }
                // Without the flag, one of these chance entries would have shown a fourth ad; the
                // count staying at 3 shows ads are off.
                Assert.Equal(3, shown());
            }
        }

        [Fact]
        public void InHouseAdShowsAnEntryAndOpensItsLink()
        {
            using (var run = Town())
            using (var printed = new Printed())
            {
                var parent = UnityEngine.Object.FindObjectOfType<ADSUIUpdater>().transform;
                CustomAds.CustomADLaunch(parent);
                EngineHost.RunFor(0.2f);
                var ad = CustomAds.Instance;
                Assert.Same(parent, ad.transform.parent);
                Assert.Equal(1f, ad.CG.alpha);
                Assert.True(ad.ADVideoPlayer.isPlaying);
                // Exactly one list entry must have the URL being played; its link is what the
                // click should open.
                var entry = ad.ADVideoList.Single(e => e.VideoURL == ad.ADVideoPlayer.url);

                ad.ClickVideo();
                Assert.Contains("OpenURL: " + entry.Link, printed.ToString());
                Assert.True(ad.Anim.GetBool("End"));
                Assert.False(ad.ADVideoPlayer.isPlaying);

                // Launched again, the same overlay shows another (or the same) entry.
                CustomAds.CustomADLaunch(parent);
                EngineHost.RunFor(0.1f);
                Assert.Same(ad, CustomAds.Instance);
                Assert.False(ad.Anim.GetBool("End"));
                Assert.True(ad.ADVideoPlayer.isPlaying);
            }
        }

        [Fact]
        public void ContentShopSellsOnlyWhenPaid()
        {
            using (var run = Town())
            using (var printed = new Printed())
            {
                var shop = UnityEngine.Object.FindObjectOfType<ContentShopUI>();
                shop.ShowUI();
                EngineHost.RunFor(0.3f);
                Assert.Equal(1f, shop.Canvas.alpha);
                var rows = UnityEngine.Object.FindObjectsOfType<ContentShopItem>();
                Assert.Equal(3, rows.Length);
                Assert.All(rows, r => Assert.Equal(r.IAPID, r.Title.text));
                Assert.All(rows, r => Assert.Equal("0.00", r.Price.text));
                var noAds = rows.Single(r => r.IAPID == "no_ads");
                var coinsRow = rows.Single(r => r.IAPID == "coins_5000");

                int coins = Hero().Coins;
                // Unpaid purchases fail with PaymentDeclined: no flag is set, no coins are added,
                // and the no_ads row stays fully opaque.
                noAds.BuyProductID();
                coinsRow.BuyProductID();
                Assert.False(PlayerPrefsLoader.HasKey("Disable_Ads"));
                Assert.Equal(coins, Hero().Coins);
                Assert.Equal(1f, noAds.GetComponent<CanvasGroup>().alpha);

                StandInStore.Paid = true;
                try
                {
                    noAds.BuyProductID();
                    coinsRow.BuyProductID();
                }
                finally
                {
                    // Paid is static and shared by every test, so it goes back to false even if a
                    // purchase throws.
                    StandInStore.Paid = false;
                }
                Assert.Equal(1, PlayerPrefsLoader.GetInt("Disable_Ads"));
                Assert.Equal(coins + 500000, Hero().Coins);
                // The no_ads row is no longer interactable once bought; the coins row stays
                // buyable.
                Assert.False(noAds.GetComponent<CanvasGroup>().interactable);
                Assert.True(coinsRow.GetComponent<CanvasGroup>().interactable);
                // The report of a purchase appears in the printed output only later, so the test
                // runs the engine until the coins line is there. The no_ads line is then expected
                // to be printed already.
                Assert.True(run.RunUntil(() => printed.ToString().Contains("purchase by Hero: coins_5000, state 1, reward 1 x500000")));
                Assert.Contains("purchase by Hero: no_ads, state 1, reward 3", printed.ToString());
            }
        }
    }
}
