/*
 * Drives a level-2 fight through the Play harness with scripted clicks and waits, then checks what
 * follows the match: the gold tally and where it is credited, the video button's upload and
 * one-time reward, the energy check before a next fight, and the pause dialog's two answers. Each
 * test starts from Fight, and the tally tests first win through WinMatch.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AfterMatchTests
    {
        /// <summary>A level-2 player's fight, with every objective slot on the finished-daily placeholder, so no objective pays during the match.</summary>
        static Play Fight() => Play.Menu(() =>
        {
            ObjManager.CurrentLevel = 2;
            System.Array.Fill(ObjManager.Instance.CurrentObjectiveList, ObjManager.Instance.DailyCompleteObj);
        }).Fight();

        /// <summary>Wins the match by two cracks and waits for the tally to end.</summary>
        static Play WinMatch(Play play)
        {
            // Each round is readied before the opponent is cracked. The 5 s wait lets the round
            // close, and the final 12 s lets the tally finish before its labels are read.
            for (int round = 0; round < 2; round++)
            {
                play.Ready();
                Play.Crack(GameManager.Instance.EggControllerOpponent);
                play.Do("wait 5");
            }
            return play.Do("wait 12");
        }

        /// <summary>
        /// Labels must hold plain integers, or int.Parse throws and the test fails.
        /// </summary>
        static int Shown(UILabel label) => int.Parse(label.text);

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheTallyCreditsExactlyTheGoldItsLinesShow(bool doubler)
        {
            var play = Fight();
            // The flag is set after the fight has started, yet the win line is expected to show
            // 600 instead of 300, so it must take effect at payout.
            CryptoPlayerPrefsX.SetBool("HasCoinDubler", doubler);
            int gold = UserManager.GoldCount, coins = CryptoPlayerPrefs.GetInt("CollectXCoins");
            WinMatch(play);
            var end = Object.FindObjectOfType<EndGameGuiHandler>();
            int lines = Shown(end.WinPriceLabel) + Shown(end.FirstHitPriceLabel) + Shown(end.ComboPriceLabel)
                + Shown(end.PerfectPriceLabel) + Shown(end.CollectedPriceLabel);
            Assert.Equal(doubler ? 600 : 300, Shown(end.WinPriceLabel));
            // The total must equal the five lines, and gold and CollectXCoins must each rise by
            // exactly that sum. The repeat check after 3 more seconds catches any second credit.
            Assert.Equal(lines, Shown(end.TotalPriceLabel));
            Assert.Equal(gold + lines, UserManager.GoldCount);
            Assert.True(end.MainMenuButton.gameObject.activeSelf);
            play.Do("wait 3");
            Assert.Equal(gold + lines, UserManager.GoldCount);
            Assert.Equal(coins + lines, CryptoPlayerPrefs.GetInt("CollectXCoins"));
        }

        [Fact]
        public void TheVideoButtonUploadsTheWonMatchAndPaysItsRewardOnce()
        {
            var play = WinMatch(Fight());
            int gold = UserManager.GoldCount;
            var log = new System.Collections.Generic.List<string>();
            Engine.Logged += log.Add;
            // The button is clicked twice, but gold may rise by 100 only once, and the log must
            // show video 1 uploaded with the won outcome.
            play.Do("click EveryplayButton", "wait 1", "click EveryplayButton", "wait 1");
            Engine.Logged -= log.Add;
            Assert.Contains(log, l => l.StartsWith("[Everyplay] uploading video 1") && l.Contains("Outcome won"));
            Assert.Equal(gold + 100, UserManager.GoldCount);
        }

        [Fact]
        public void NextFightWithAHotFighterAndTooLittleEnergyTakesNothingAndOpensTheShop()
        {
            var play = Fight();
            UserManager.Instance.ChoosenEggGuy.CurrentHeat = 1;
            WinMatch(play);
            // With heat 1 and no energy, the next fight must take nothing and open the shop in
            // place of the versus screen. With 5 energy it costs the race's cleaning price and
            // starts at round 1.
            UserManager.EnergyCount = 0;
            play.Do("click NextFightButton", "wait 1");
            Assert.Equal(0, UserManager.EnergyCount);
            Assert.Equal(1, UserManager.Instance.ChoosenEggGuy.CurrentHeat);
            Assert.True(StoreHandler.Instance.ShopPanel.activeSelf);
            Assert.Null(Object.FindObjectOfType<VersusMainHandler>());
            UserManager.EnergyCount = 5;
            play.Do("click CloseButton", "click NextFightButton", "wait 1");
            Assert.Equal(5 - UserManager.Instance.ChoosenEggGuy.Race.EnergyNeededToClean, UserManager.EnergyCount);
            Assert.NotNull(Object.FindObjectOfType<VersusMainHandler>());
            play.Do("wait 5");
            Assert.Equal("GameScene01", play.Scene);
            Assert.Equal(1, MatchManager.Instance.RoundCount);
        }

        [Fact]
        public void PauseThenNoResumesTheMatchAndYesGoesToTheMenu()
        {
            var play = Fight().Do("click MenuButton");
            // 0.002 is the paused time scale and 1.2 the running one these tests expect.
            Assert.Equal(0.002f, Time.timeScale);
            Assert.True(YesNoHandle.Instance.Dialog.activeSelf);
            play.Do("click NoButton");
            Assert.Equal(1.2f, Time.timeScale);
            Assert.True(GameManager.GameInProgress);
            play.Do("pause");
            Assert.Equal(0.002f, Time.timeScale);
            play.Do("resume", "click YesButton", "wait 1");
            Assert.Equal("MainMenu01", play.Scene);
            Assert.Equal(MainMenuHandler.MenuStages.RaceSelect, MainMenuHandler.Instance.CurrentStage);
        }
    }
}
