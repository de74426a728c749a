/*
 * Covers endless mode at level 20: its price of one free run a day and then 3 energy, how a
 * cracked opponent is counted and replaced, and the gold paid when the player's own egg cracks.
 * EndlessFight walks the menu into a run with no energy and waits until the game is in progress
 * and no super power is active. Crack first turns off the egg's power immunity so the crack lands.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EndlessTests
    {
        static Play Menu(int energy) => Play.Menu(() => { ObjManager.CurrentLevel = 20; UserManager.EnergyCount = energy; });

        static Play EndlessFight()
        {
            // Zero energy is enough here because the day's first endless run is expected to be
            // free.
            var play = Menu(0).Do("click PlayEndless", "wait 2", "click ChickenCard", "wait 1", "click EggCard0/Button", "wait 1", "click FightButton", "wait 4");
            while (!GameManager.GameInProgress || EggSuperPowerController.PowerActive) play.Do("wait 0.1");
            return play;
        }

        static void Crack(EggController egg)
        {
            egg.SuperPowerController.PowerImmunityOn = false;
            Play.Crack(egg);
        }

        [Fact]
        public void EndlessIsFreeOnceADayThenCostsThreeEnergy()
        {
            var play = Menu(4).Do("click PlayEndless", "wait 2");
            Assert.Equal(MatchManager.GameType.Endless, MatchManager.CurrentGameMode);
            Assert.Equal(MainMenuHandler.MenuStages.RaceSelect, MainMenuHandler.Instance.CurrentStage);
            Assert.Equal(4, UserManager.EnergyCount);
            // The second entry costs 3 of the 4 energy, leaving 1. The third, with only 1 left,
            // skips the dialog and opens the shop without charging.
            play.Do("click BackButton", "wait 1", "click PlayEndless");
            Assert.Equal("3 energy", YesNoHandle.Instance.PriceLabel.text);
            play.Do("click YesButton", "wait 2");
            Assert.Equal(1, UserManager.EnergyCount);
            Assert.Equal(MainMenuHandler.MenuStages.RaceSelect, MainMenuHandler.Instance.CurrentStage);
            play.Do("click BackButton", "wait 1", "click PlayEndless");
            Assert.False(YesNoHandle.Instance.Dialog.activeSelf);
            Assert.True(StoreHandler.Instance.ShopPanel.activeSelf);
            Assert.Equal(1, UserManager.EnergyCount);
        }

        [Fact]
        public void ACrackedOpponentIsCountedByRaceAndReplaced()
        {
            var play = EndlessFight();
            var cracked = GameManager.Instance.EggControllerOpponent;
            int race = cracked.SelectedEgg.Race.Index;
            // The opponent starts at full health, and one crack must count once, both for its race
            // index and for the run's total, while the game goes on.
            Assert.Equal(cracked.MaxHealth, cracked.Health);
            Crack(cracked);
            Assert.Equal(1, MatchManager.EndlessCrackCounts[race]);
            Assert.Equal(1, MatchManager.EndlessTotalEggCount);
            Assert.True(GameManager.GameInProgress);
            while (ReferenceEquals(cracked, GameManager.Instance.EggControllerOpponent)) play.Do("wait 0.1");
            // The new egg rises from below for 2.5 s after a 1 s delay, held out of physics till then.
            float spawned = Time.time;
            while (Time.time < spawned + 3) play.Do("wait 0.1");
            Assert.True(GameManager.Instance.EggObjectOpponent.GetComponent<Rigidbody>().isKinematic);
            play.Do("wait 1");
            Assert.False(GameManager.Instance.EggObjectOpponent.GetComponent<Rigidbody>().isKinematic);
            Assert.NotSame(cracked, GameManager.Instance.EggControllerOpponent);
            // Unity's overloaded == makes the destroyed old controller compare equal to null,
            // though it is still a distinct reference.
            Assert.True(cracked == null);
            Assert.True(GameManager.Instance.EggControllerOpponent.Health > 0);
        }

        [Fact]
        public void ThePlayersCrackEndsTheRunAndTheTallyPaysEachRaceAndTheBonus()
        {
            var play = EndlessFight();
            int gold = UserManager.GoldCount;
            Crack(GameManager.Instance.EggControllerOpponent);
            play.Do("wait 5");
            Crack(GameManager.Instance.EggControllerOpponent);
            play.Do("wait 5");
            bool ended = false;
            // The handler is attached just before the player's crack, so ended shows that this
            // crack ended the run.
            MatchManager.GameEnded += () => ended = true;
            Crack(GameManager.Instance.EggControllerUser);
            play.Do("wait 20");
            Assert.True(ended);
            Assert.False(MatchManager.Instance.DidUserWin());
            int perRace = 0;
            // Race i pays 60 + 20·i per crack, from 60 for race 0 to 200 for race 7. The bonus
            // adds 2% by integer division, so 500 gives a total of 510.
            for (int i = 0; i < 8; i++) perRace += (60 + 20 * i) * MatchManager.EndlessCrackCounts[i];
            int total = perRace + perRace * 2 / 100;
            var end = Object.FindObjectOfType<EndGameGuiHandler>();
            Assert.Equal(total.ToString(), end.TotalPriceLabel.text);
            Assert.Equal(gold + total, UserManager.GoldCount);
            Assert.Contains("%2", end.EndlessModeAmonthLabel.text);
            // The crack count achievement is out of 100 cracks, on its 0-100 scale.
            double progress = -1;
            Social.LoadAchievements(all => progress = all.Single(a => a.id == "YOUR_ACHIEVEMENT_ID_CRACK_COUNT").percentCompleted);
            Assert.Equal(MatchManager.EndlessTotalEggCount, progress);
        }
    }
}
