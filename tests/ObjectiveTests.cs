/*
 * Checks objective progress and rewards through ObjManager. Tests replace slots of
 * CurrentObjectiveList with holders built by Objective. They set progress counters in
 * CryptoPlayerPrefs under keys named after each type, then call CheckAndRewardObjectiveCompletion
 * or play rounds. Gold, energy, level and the replacement objective are read afterwards. Daily
 * renewal is driven by moving the stored DailyGivenTime back two days and sending pause and
 * resume.
 */
using System;
using UnityEngine;
using Xunit;
using Types = ObjManager.ObjTypes;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ObjectiveTests
    {
        static Play Menu() => Play.Menu();

        /// <summary>
        /// Builds an objective whose target is value1. ValueConst is set to the same number and
        /// ValueDivider to 100. The group defaults to Main and the race to Chicken.
        /// </summary>
        static ObjectiveHolder Objective(Types type, int value1, ObjectiveHolder.ObjectiveGroupType group = ObjectiveHolder.ObjectiveGroupType.Main,
            RaceTypes race = RaceTypes.Chicken) =>
            new ObjectiveHolder { Type = type, value1 = value1, ObjectiveType = group, eggRaceValue = race, ValueConst = value1, ValueDivider = 100 };

        /// <summary>
        /// Deals 1000 damage to the current opponent, enough to end the round.
        /// </summary>
        static void CrackOpponent() => Play.Crack(GameManager.Instance.EggControllerOpponent);

        [Fact]
        public void NoObjectiveIsFinishedWhenItIsGiven()
        {
            // Levels 1 to 12 each get a fresh temporary save. The level goes in the failure
            // message so that a failing level can be found.
            for (int level = 1; level <= 12; level++)
            {
                var save = System.IO.Directory.CreateTempSubdirectory().FullName;
                // The prefs file is written before Play starts, so the game reads the tutorial
                // flag and the level at startup.
                System.IO.File.WriteAllText(System.IO.Path.Combine(save, "PlayerPrefs.json"), "{\"TutorialDone\":1,\"Level\":" + level + "}");
                new Play(save).Do("wait 2");
                Assert.False(ObjManager.Instance.CheckAndRewardObjectiveCompletion(), "level " + level);
            }
        }

        [Fact]
        public void ACompletedObjectivePaysLevelsUpOnceAndIsReplaced()
        {
            var play = Menu();
            var objectives = ObjManager.Instance.CurrentObjectiveList;
            var done = Objective(Types.MakeXHeadBlocksInTotal, 3);
            objectives[1] = done;
            // The counter is set to the target of 3, so the objective counts as done.
            CryptoPlayerPrefs.SetInt("MakeXHeadBlocksInTotal", 3);
            int gold = UserManager.GoldCount, level = ObjManager.CurrentLevel;
            Assert.True(ObjManager.Instance.CheckAndRewardObjectiveCompletion());
            Assert.Equal(gold + done.Reward, UserManager.GoldCount);
            Assert.Equal(level + 1, ObjManager.CurrentLevel);
            Assert.NotEqual(Types.MakeXHeadBlocksInTotal, objectives[1].Type);
            // A second check finds nothing left to pay, and the level stays one above where it
            // started.
            Assert.False(ObjManager.Instance.CheckAndRewardObjectiveCompletion());
            Assert.Equal(level + 1, ObjManager.CurrentLevel);
            // One second lets the mission card redraw with the new objective's text.
            play.Do("wait 1");
            var card = Object.FindObjectOfType<MissionCardFiller>();
            Assert.True(card.gameObject.activeSelf);
            Assert.Equal("Make 3 head blocks", card.MainLabel.text);
        }

        [Fact]
        public void PerRoundConditionsAreCountedFromTheRoundsResult()
        {
            var play = Menu().Fight();
            var objectives = ObjManager.Instance.CurrentObjectiveList;
            // Slot 1 counts wins under 60 seconds and slot 2 counts wins with health below 10. The
            // player takes no damage before the crack, so only the first counts.
            objectives[1] = Objective(Types.WinUnderXSeconds, 60);
            objectives[2] = Objective(Types.WinWithLessHeathThanX, 10);
            CrackOpponent();
            Assert.Equal(1, CryptoPlayerPrefs.GetInt("WinUnderXSeconds"));
            Assert.Equal(0, CryptoPlayerPrefs.GetInt("WinWithLessHeathThanX"));
        }

        [Fact]
        public void TheDailyCountsOnlyWithItsRaceAndComesBackAfterItsTime()
        {
            var play = Menu().Fight();
            var objectives = ObjManager.Instance.CurrentObjectiveList;
            // This daily objective asks for Duck wins while the user fights as the Chicken, so the
            // two wins below must not count.
            objectives[0] = Objective(Types.WinFight, 5, ObjectiveHolder.ObjectiveGroupType.Daily, RaceTypes.Duck);
            CryptoPlayerPrefs.SetInt("WinFight", 0);
            for (int round = 0; round < 2; round++)
            {
                while (!GameManager.GameInProgress || GameManager.Instance.EggControllerOpponent.SuperPowerController.PowerImmunityOn) play.Do("wait 0.1");
                CrackOpponent();
                play.Do("wait 5");
            }
            Assert.Equal(0, CryptoPlayerPrefs.GetInt("WinFight"));

            // Swapping the objective doesn't carry over the earlier wins; the counter is still 0
            // until it is set to the target of 1.
            objectives[0] = Objective(Types.WinFight, 1, ObjectiveHolder.ObjectiveGroupType.Daily, RaceTypes.Chicken);
            Assert.Equal(0, CryptoPlayerPrefs.GetInt("WinFight"));
            CryptoPlayerPrefs.SetInt("WinFight", 1);
            int energy = UserManager.EnergyCount, level = ObjManager.CurrentLevel;
            Assert.True(ObjManager.Instance.CheckAndRewardObjectiveCompletion());
            // Finishing the daily adds three levels and some energy, and the slot is set to the
            // DailyComplete placeholder.
            Assert.Equal(level + 3, ObjManager.CurrentLevel);
            Assert.True(UserManager.EnergyCount > energy);
            Assert.Equal(Types.DailyComplete, objectives[0].Type);

            // Moves the time the daily was given two days back. The pause and resume then make the
            // manager hand out a new daily in slot 0.
            CryptoPlayerPrefs.SetLong("DailyGivenTime", DateTime.Now.AddDays(-2).Ticks);
            play.Do("pause", "resume");
            Assert.NotEqual(Types.DailyComplete, objectives[0].Type);
            Assert.Equal(ObjectiveHolder.ObjectiveGroupType.Daily, objectives[0].ObjectiveType);
        }

        [Fact]
        public void ANewRaceDailyIsNotDoneByFightsSavedWithItsRace()
        {
            var play = Menu();
            var manager = ObjManager.Instance;
            ObjManager.CurrentLevel = 4;
            // Only FightWithRace dailies are kept, so the renewed daily must be one of them.
            manager.DailyObjectiveList = Array.FindAll(manager.DailyObjectiveList, x => x.Type == Types.FightWithRace);
            manager.CurrentObjectiveList[0] = manager.DailyCompleteObj;
            // Every race already has 5 saved fights under its FigWR key. The new daily still isn't
            // complete, so fights saved before it was given don't count.
            foreach (RaceTypes race in Enum.GetValues(typeof(RaceTypes)))
                CryptoPlayerPrefs.SetInt("FigWR" + race, 5);
            CryptoPlayerPrefs.SetLong("DailyGivenTime", DateTime.Now.AddDays(-2).Ticks);
            play.Do("pause", "resume");
            Assert.Equal(Types.FightWithRace, manager.CurrentObjectiveList[0].Type);
            Assert.False(manager.CheckAndRewardObjectiveCompletion());
        }

        [Fact]
        public void ReachingARacesLevelOffersItsUnlock()
        {
            var play = Menu();
            // Level 2 plus one completed objective puts the player one level up. Gold of 5000
            // covers the purchase made below.
            ObjManager.CurrentLevel = 2;
            UserManager.GoldCount = 5000;
            ObjManager.Instance.CurrentObjectiveList[1] = Objective(Types.MakeXAssKickInTotal, 1);
            CryptoPlayerPrefs.SetInt("MakeXAssKickInTotal", 1);
            ObjManager.Instance.CheckAndRewardObjectiveCompletion();
            // Six seconds let the unlock panel appear after the level-up.
            play.Do("wait 6");
            var unlock = Object.FindObjectOfType<EggUnlockGUIHelper>();
            Assert.True(unlock.EggUnlockParent.activeSelf);
            Assert.StartsWith("You've unlocked a Chicken egg", unlock.Text.text);
            play.Do("click BuyNowButtonTween", "wait 2");
            // Buying from the panel marks the Chicken's second fighter as bought and closes the
            // panel.
            Assert.True(Play.One<EggTypeManager>().EggRace[0].GuyList[1].isBought);
            Assert.False(unlock.EggUnlockParent.activeSelf);
        }
    }
}
