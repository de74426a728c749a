/*
 * Tests the online services behind the game against GameServer and the FB fake account. It covers
 * the Facebook login reward and profile, opponent pulls filtered by level, and falling back to the
 * local opponent. It also covers the wealth rank and the comeback gold. Most tests log in as a
 * returning player, change static values such as level or gold, then wait and read the managers.
 * Restart checks that a result is kept on the save and not paid again.
 */
using System.Linq;
using Facebook.Unity;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class OnlineTests
    {
        [Fact]
        public void TheFacebookLoginRewardsOnceAndItsProfileIsParsedAndKept()
        {
            var play = new Play(tutorialDone: true);
            // The fake account's first name and gender are set before the login, so the profile
            // parsed from it carries them.
            FB.Account.FirstName = "Gül";
            FB.Account.Gender = "female";
            play.Do("wait 6", "click LoginFacebook", "wait 2");
            // The login adds energy; after the restart the count is still 2, so the reward is paid
            // once.
            Assert.Equal(2, UserManager.EnergyCount);
            // The surname is not set here and comes from the fake account as it stands.
            Assert.Equal("Gül Yumurta", FacebookManager.FullName);
            Assert.Equal(FB.Account.Id, FacebookManager.ID);
            Assert.Equal(UnityEngine.Analytics.Gender.Female, UnityEngine.Analytics.Analytics.UserGender);
            // Setting the level posts it as a score, the latest one being "4".
            ObjManager.CurrentLevel = 4;
            Assert.Equal("4", FB.PostedScores.Last());
            // The profile picture is written under the save folder's Images directory.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(play.Save, "Images", "Profile.png")));
            play = play.Restart().Do("wait 6");
            Assert.True(FB.IsLoggedIn);
            Assert.Equal(2, UserManager.EnergyCount);
        }

        [Fact]
        public void OpponentsArePulledWithinTheLevelWindowWithoutThePlayerAndTheFallbackFillsUp()
        {
            var play = new Play(tutorialDone: true).Do("wait 6", "click LoginFacebook", "wait 2");
            ObjManager.CurrentLevel = 15;
            GameServer.Players.Clear();
            // The player's own entry is at level 15. Too Low at 9 and Too High at 31 fall just
            // outside the 10 to 30 window. The five fighters sit at levels 10, 15, 20, 25 and 30.
            GameServer.Players.Add(new ServerPlayer { name = "Me Myself", userId = FB.Account.Id, level = 15 });
            GameServer.Players.Add(new ServerPlayer { name = "Too Low", userId = "1", level = 9 });
            GameServer.Players.Add(new ServerPlayer { name = "Too High", userId = "2", level = 31 });
            for (int i = 0; i < 5; i++) GameServer.Players.Add(new ServerPlayer { name = "Fighter " + i, userId = "10" + i, level = 10 + i * 5 });
            var opponents = OpponentManager.Instance;
            opponents.StartOpponentPull();
            play.Do("wait 5");
            var names = opponents.OpponentList.Select(o => o.FullName).ToList();
            Assert.DoesNotContain(names, n => opponents.LocalOpponentNames.Contains(n));
            Assert.DoesNotContain("Me Myself", names);
            // The game server is asked once for the whole pull.
            Assert.Equal(1, GameServer.Requests);
            // The server answered the five within levels 10 to 30; fewer than 18, so the opponents
            // web server was asked for the rest and answered all it has but the player.
            Assert.Equal(10, names.Count(n => n.StartsWith("Fighter")));
            // Too Low can only come from the fallback, which doesn't filter by level: five
            // fighters plus seven fallback players make 12.
            Assert.Contains("Too Low", names);
            Assert.Equal(12, names.Count);
        }

        [Fact]
        public void WithNoPlayersOnEitherServerTheFightIsWithTheLocalOpponent()
        {
            // The players are cleared in setup, after the managers have started but before the
            // pull, so neither server has anyone to offer.
            var play = Play.Menu(() => GameServer.Players.Clear()).Race("Chicken");
            var local = OpponentManager.Instance.CurrentOpponent;
            play.Do("click EggCard0/Button", "wait 1", "click FightButton", "wait 6");
            Assert.Equal("GameScene01", play.Scene);
            // The fight keeps the opponent that was current before it began.
            Assert.Same(local, OpponentManager.Instance.CurrentOpponent);
        }

        [Fact]
        public void TheBestRankAmongTheOtherPlayersScoresIsShown()
        {
            var play = new Play(tutorialDone: true).Do("wait 1");
            UserManager.GoldCount = 2000;
            // Gold and level are set after one second so that the wait below lets the ranking use
            // them.
            ObjManager.CurrentLevel = 3;
            play.Do("wait 6");
            // 2000 gold passes the one player worth less (1600); level 3 passes nobody.
            Assert.Equal(12, GameCenterManager.Instance.HighestRank);
            Assert.Equal("Wealth rank: 12", GameObject.Find("LeaderBoardLabel").GetComponent<UILabel>().text);
        }

        [Fact]
        public void TheComebackRewardIsPaidOnceAfterItsDate()
        {
            // A pause and resume stores the comeback date.
            var play = new Play(tutorialDone: true).Do("wait 6", "pause", "resume");
            Assert.True(CryptoPlayerPrefs.HasKey("ComePushDate"));
            // Moving the date one day back makes the comeback reward due on the next start.
            CryptoPlayerPrefs.SetLong("ComePushDate", System.DateTime.Now.AddDays(-1).Ticks);
            int gold = UserManager.GoldCount;
            play = play.Restart().Do("wait 6");
            int after = UserManager.GoldCount;
            Assert.True(after - gold >= 10000);
            play = play.Restart().Do("wait 6");
            // The second restart pays less than 10000, so the reward isn't paid twice.
            Assert.True(UserManager.GoldCount - after < 10000);
        }
    }
}
