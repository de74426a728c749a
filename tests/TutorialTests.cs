/*
 * Plays the tutorial from a fresh save and reads its prompt label to check which taps advance each
 * step. Other tests check that leaving the tutorial through the menu stores TutorialDone and sends
 * later starts to the main menu. They also cover the help button replaying the tutorial and
 * leaving it before the first prompt.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Returns null while no UITutorialHelper exists. The null-conditional also covers a
        /// missing label object.
        /// </summary>
        static string Prompt() => Object.FindObjectOfType<UITutorialHelper>() == null ? null
            : GameObject.Find("TutorialLabelPref(Clone)")?.GetComponent<UILabel>().text;

        [Fact]
        public void StepsAdvanceOnlyOnTheTapsTheyExpect()
        {
            var play = new Play().Do("wait 8", "click ClickToButton", "wait 6");
            Assert.Equal("Tap to jump right", Prompt());
            // A tap on the left side must not advance the jump-right step, but the tap at x 800
            // does.
            play.Do("tap 200 300", "wait 1.5");
            Assert.Equal("Tap to jump right", Prompt());
            play.Do("tap 800 300", "wait 1.5");
            Assert.Equal("Tap to attack!", Prompt());
            play.Do("tap 1000 700", "wait 2.5");
            Assert.Equal("Tap to attack!", Prompt());
            // Only a tap on the opponent advances the attack step, so its world position is
            // projected to screen pixels and rounded.
            var opponent = Camera.main.WorldToScreenPoint(GameManager.Instance.EggObjectOpponent.transform.position);
            play.Do($"tap {opponent.x:F0} {opponent.y:F0}", "wait 2.5");
            Assert.Equal("Tap to jump left", Prompt());
            play.Do("tap 800 300", "wait 1.5");
            Assert.Equal("Tap to jump left", Prompt());
            // The player is held paused on the jump-left prompt, and the tutorial must not have
            // cost much health.
            Assert.True(InputEggController.ControllerIsPaused);
            Assert.True(GameManager.Instance.EggControllerUser.Health >= 5);
        }

        [Fact]
        public void LeavingTheTutorialSavesItAndTheNextStartGoesToTheMenu()
        {
            // Clicking MenuButton already marks the tutorial done and unpauses, before any answer
            // is given.
            var play = new Play().Do("wait 8", "click ClickToButton", "wait 6", "click MenuButton");
            Assert.False(InputEggController.ControllerIsPaused);
            Assert.True(CryptoPlayerPrefsX.GetBool("TutorialDone"));
            play.Do("click YesButton", "wait 1");
            Assert.NotNull(Object.FindObjectOfType<VersusMainHandler>());
            play.Do("wait 6");
            Assert.Equal("GameScene01", play.Scene);
            Assert.False(TutorialManager.TutorialInAction);
            // After the tutorial was left, a restart opens the main menu and not the tutorial.
            play = play.Restart().Do("wait 6");
            Assert.Equal("MainMenu01", play.Scene);
        }

        [Fact]
        public void TheHelpButtonReplaysTheTutorialAndLeavingItReturnsToTheMenu()
        {
            var play = new Play(tutorialDone: true).Do("wait 6", "click LoginGuest", "wait 2", "click SideMenuButton", "wait 1", "click HelpButton", "wait 1");
            Assert.Equal("LoadingFromMenuToGame", play.Scene);
            play.Do("wait 7", "click ClickToButton", "wait 6");
            Assert.True(TutorialManager.TutorialInAction);
            // The replay must not leave a second ObjManager behind.
            Assert.Single(Object.FindObjectsOfType<ObjManager>());
            play.Do("click MenuButton", "click YesButton", "wait 1");
            Assert.Equal("MainMenu01", play.Scene);
            // A destroyed Unity object compares equal to null, so this catches RankingChanged
            // handlers left behind by destroyed objects.
            Assert.DoesNotContain(GameCenterManager.RankingChanged.GetInvocationList(), d => d.Target is Object o && o == null);
        }

        [Fact]
        public void TheMenuBeforeTheFirstPromptEndsTheTutorialWithoutIt()
        {
            // The menu is opened at three seconds, before the first prompt appears, and NoButton
            // is chosen. The tutorial still ends, and no prompt label remains.
            var play = new Play().Do("wait 8", "click ClickToButton", "wait 3", "click MenuButton", "click NoButton", "wait 3");
            Assert.False(TutorialManager.TutorialInAction);
            Assert.Null(GameObject.Find("TutorialLabelPref(Clone)"));
        }
    }
}
