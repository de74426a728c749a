/*
 * Checks how a game starts from a fresh or saved folder. It covers the tutorial offer for a new
 * player and the menu with its managers and data for a returning one. It also checks that gold,
 * energy and the chosen fighter are kept across Restart, and that loading the loading scene again
 * adds no second copy of a manager. The counts rest on Play.One and FindObjectsOfType, so a
 * duplicate manager fails the test. Engine.Errors is checked empty where a whole start path runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void NewPlayerIsOfferedTheTutorialThenEntersTheFight()
        {
            // A save without the tutorial flag counts as a new player; the tutorial button is not
            // yet shown at 3 seconds.
            var play = new Play().Do("wait 3");
            Assert.False(GameHostFind("ClickToButton"));
            play.Do("wait 5");
            // By 8 seconds the button is there; clicking it enters the fight scene with the
            // tutorial running.
            Assert.True(GameHostFind("ClickToButton"));
            play.Do("click ClickToButton", "wait 1");
            Assert.Equal("GameScene01", play.Scene);
            Assert.True(TutorialManager.TutorialInAction);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ReturningPlayerReachesTheMenuWithManagersAliveAndThreeObjectives()
        {
            // With the tutorial done, six seconds reach the main menu.
            var play = new Play(tutorialDone: true).Do("wait 6");
            Assert.Equal("MainMenu01", play.Scene);
            var objectives = Play.One<ObjManager>().CurrentObjectiveList;
            Assert.Equal(3, objectives.Length);
            Assert.All(objectives, o => Assert.NotNull(o));
            // Eight races are loaded, and the first Chicken fighter is owned from the start.
            Assert.Equal(8, Play.One<EggTypeManager>().EggRace.Length);
            Assert.True(Play.One<EggTypeManager>().EggRace[0].GuyList[0].isBought);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GoldEnergyAndTheChosenFighterSurviveARestart()
        {
            var play = new Play(tutorialDone: true).Do("wait 6");
            var eggs = Play.One<EggTypeManager>();
            UserManager.GoldCount = 1234;
            UserManager.EnergyCount = 7;
            // Chooses race 1's third fighter so the check after the restart can't pass on a
            // default choice.
            UserManager.Instance.ChoosenEggGuy = eggs.EggRace[1].GuyList[2];
            play = play.Restart().Do("wait 1");
            Assert.Equal(1234, UserManager.GoldCount);
            Assert.Equal(7, UserManager.EnergyCount);
            var chosen = UserManager.Instance.ChoosenEggGuy;
            // After the restart the choice must resolve to the fighter object in the newly loaded
            // race list.
            Assert.Same(Play.One<EggTypeManager>().EggRace[1].GuyList[2], chosen);
        }

        [Fact]
        public void LoadingTheLoadingSceneAgainLeavesOneSetOfManagers()
        {
            var play = new Play(tutorialDone: true).Do("wait 6");
            var store = Play.One<StoreManager>();
            // Loads the loading scene again from the menu.
            TutorialManager.ShowInGameTutorial();
            play.Do("wait 1");
            Assert.Equal("LoadingFromMenuToGame", play.Scene);
            // The store manager found before is the same object, and One would throw if a second
            // copy existed.
            Assert.Same(store, Play.One<StoreManager>());
            Assert.Single(Object.FindObjectsOfType<FacebookManager>());
            Assert.Single(Object.FindObjectsOfType<UserManager>());
        }

        /// <summary>
        /// True when the host finds a game object by that name.
        /// </summary>
        static bool GameHostFind(string name) => Host.GameHost.Find(name) != null;
    }
}
