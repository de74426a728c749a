/*
 * Drives the game through scripted Play sessions and a few direct StoreManager calls, then checks
 * the resulting static state: gold, energy, level, bought flags and CryptoPlayerPrefs values. The
 * tests cover a failed purchase, paid purchases of several item types with their refunds, the
 * daily bonus cycle, and the Twitter and Facebook share items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ItemType = StoreManager.StoreItemObject.StoreItemType;
using Object = UnityEngine.Object;

namespace Tests
{
    public class StoreTests
    {
        static Play Menu() => Play.Menu();

        [Fact]
        public void AnUnpaidPurchaseGrantsNothing()
        {
            // A fighter dearer than the player's gold opens the gold shop.
            var play = Play.Menu(() => ObjManager.CurrentLevel = 3).Race("Chicken").Do("click EggCard1/Button", "wait 1");
            // The log handler is attached only around the StoreCard0 click, so only messages from
            // that purchase attempt are checked.
            var log = new List<string>();
            Engine.Logged += log.Add;
            int gold = UserManager.GoldCount;
            play.Do("click StoreCard0", "wait 1");
            Engine.Logged -= log.Add;
            // The second fighter of the first race must still be unbought, and the gold count must
            // be unchanged.
            Assert.False(Play.One<EggTypeManager>().EggRace[0].GuyList[1].isBought);
            Assert.Equal(gold, UserManager.GoldCount);
            Assert.Contains(log, l => l.StartsWith("[Alert] Purchase failed"));
            Assert.Contains(log, l => l.Contains("BuyItem:Failed"));
            Assert.False(StoreManager.HasBoughtSomething);
            // A failed purchase must also hide the wait panel again, or the menu would stay
            // blocked.
            Assert.False(StoreHandler.Instance.PleaseWaitPanel.activeSelf);
        }

        [Fact]
        public void APaidPurchaseGrantsEachTypeOnceAndARefundTakesItBack()
        {
            var play = Menu();
            var store = StoreManager.Instance;
            var races = Play.One<EggTypeManager>().EggRace;
            // Set before any BuyItem call so that the purchases below are paid and complete.
            Unibiller.PaysNextPurchases = true;
            var bought = new List<StoreManager.StoreItemObject>();
            store.PurchaseComplete += bought.Add;

            int gold = UserManager.GoldCount, energy = UserManager.EnergyCount, level = ObjManager.CurrentLevel;
            var goldPack = store.StoreGoldItems[0];
            var energyPack = store.StoreEnergyItems[0];
            var skip = store.ObjectiveSkipItem;
            var skipped = ObjManager.Instance.CurrentObjectiveList[1];
            // Binding the skip item to objective 1 makes its purchase pay that objective's Reward
            // and raise the level by one.
            skip.Holder = skipped;
            int reward = skipped.Reward;
            // One item of each kind the store sells: gold, energy, objective skip, two races, the
            // coin doubler and a race pack.
            var items = new[] { goldPack, energyPack, skip, store.GetObjectForRace(RaceTypes.Owl), store.GetObjectForRace(RaceTypes.Eagle),
                store.GetProductByType(ItemType.CoinDubler), store.GetRacePackForRace(races[3]) };
            foreach (var item in items) store.BuyItem(item);

            // Assert.Equal compares sequences, so PurchaseComplete must fire exactly once per item
            // and in buying order.
            Assert.Equal(items, bought);
            // For example, starting at 100 gold with a 500 pack and a 50 reward, the player must
            // end with 650.
            Assert.Equal(gold + goldPack.Amonth + reward, UserManager.GoldCount);
            Assert.Equal(energy + energyPack.Amonth, UserManager.EnergyCount);
            Assert.Equal(level + 1, ObjManager.CurrentLevel);
            // The Owl and Eagle purchases are checked through races[5] and races[7].
            Assert.True(races[5].isBought && races[7].isBought);
            Assert.True(StoreManager.HasCoinDubler);
            Assert.All(races[3].GuyList, g => Assert.True(g.isBought));
            Assert.True(StoreManager.HasBoughtSomething);

            // Refunds go by AppleId. The objective reward stays paid, so only the pack's gold is
            // taken back, while the level drops back by one.
            foreach (var item in items) Unibiller.Refund(item.AppleId);
            Assert.Equal(gold + reward, UserManager.GoldCount);
            Assert.Equal(energy, UserManager.EnergyCount);
            Assert.Equal(level, ObjManager.CurrentLevel);
            Assert.False(races[5].isBought || races[7].isBought);
            Assert.False(StoreManager.HasCoinDubler);
            Assert.False(races[3].isBought);
        }

        /// <summary>
        /// Row one: 1.5 days after day 1 gives day 2 and 2500 gold. Row two: after day 5 the cycle
        /// wraps to day 1 and 1000 gold. Row three: 2.5 days since the last bonus restarts at day
        /// 1. No row pays energy.
        /// </summary>
        [Theory]
        [InlineData(1.5, 1, 2, 2500, 0)]
        [InlineData(1.5, 5, 1, 1000, 0)]
        [InlineData(2.5, 3, 1, 1000, 0)]
        public void TheDailyBonusFollowsItsFiveDayCycle(double daysSince, int lastDay, int day, int gold, int energy)
        {
            var play = new Play(tutorialDone: true).Do("wait 6");
            Assert.Equal(0, UserManager.GoldCount);
            long now = StoreManager.Instance.GetEpochTime();
            // Back-dates the last bonus by daysSince days of 86400 seconds each, so the restart
            // below sees the bonus as due.
            CryptoPlayerPrefs.SetLong("LastBonusTime", now - (long)(daysSince * 86400));
            CryptoPlayerPrefs.SetInt("BonusLenght", lastDay);
            play = play.Restart().Do("wait 6");
            Assert.Equal(day, CryptoPlayerPrefs.GetInt("BonusLenght"));
            Assert.Equal(gold, UserManager.GoldCount);
            Assert.Equal(energy, UserManager.EnergyCount);
            var daily = Object.FindObjectOfType<DailyBonusHandler>();
            Assert.True(daily.BonusPanel.activeSelf);
            // The panel shows one active BonusInfo entry per day reached in the cycle.
            Assert.Equal(day, daily.BonusInfo.Count(b => b.activeSelf));
            play.Do("click CloseButton");
            Assert.False(daily.BonusPanel.activeSelf);
            // A second restart right after must not pay the bonus again.
            play = play.Restart().Do("wait 6");
            Assert.Equal(gold, UserManager.GoldCount);
        }

        [Fact]
        public void TheTwitterItemPaysItsEnergyOnceAndCountsTheShare()
        {
            Play.Menu();
            var tweet = StoreManager.Instance.StoreEnergyItems.First(i => i.Sponsor == StoreManager.StoreItemObject.SponsorType.Twitter);
            int energy = UserManager.EnergyCount, shares = CryptoPlayerPrefs.GetInt("ShareOnTwitter");
            StoreManager.Instance.BuyItem(tweet);
            Assert.Equal(energy + tweet.Amonth, UserManager.EnergyCount);
            // The item must become unavailable and the share counter must grow by exactly one.
            Assert.False(tweet.Available);
            Assert.Equal(shares + 1, CryptoPlayerPrefs.GetInt("ShareOnTwitter"));
        }

        [Fact]
        public void ASharedItemIsNotAvailableAgainBeforeItsDays()
        {
            // The Facebook share item is available only after the Facebook login.
            var play = new Play(tutorialDone: true).Do("wait 6", "click LoginFacebook", "wait 2");
            Assert.True(Facebook.Unity.FB.IsLoggedIn);
            var share = StoreManager.Instance.StoreEnergyItems.First(i => i.Sponsor == StoreManager.StoreItemObject.SponsorType.Facebook);
            Assert.True(share.Available);
            int energy = UserManager.EnergyCount;
            StoreManager.Instance.BuyItem(share);
            Assert.Equal(energy + share.Amonth, UserManager.EnergyCount);
            Assert.False(share.Available);
            // Back-dated to one day inside SocialShareRate, the item stays unavailable. Back-dated
            // one day past it, the item is available again.
            CryptoPlayerPrefs.SetLong("FacebookBonusTime", StoreManager.Instance.GetEpochTime() - (AdManager.SocialShareRate - 1) * 86400);
            Assert.False(share.Available);
            CryptoPlayerPrefs.SetLong("FacebookBonusTime", StoreManager.Instance.GetEpochTime() - (AdManager.SocialShareRate + 1) * 86400);
            Assert.True(share.Available);
        }
    }
}
