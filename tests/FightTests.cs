/*
 * Drives a started game through the Play helper into a running round, then cracks or wounds an
 * egg, advances time with wait commands and reads the results. The results come from static state
 * and singletons: round and win counts, the round and match events, the fight text sprite and the
 * health bar. GameManager.Instance is read again after each wait because loading the next round
 * replaces it. That replacement is what ACrackGivesTheRoundToTheOtherEggAndTheNextRoundLoads
 * asserts with NotSame.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FightTests
    {
        /// <summary>
        /// Reaches a running round as the Chicken's first fighter. The scene is asserted so that a
        /// later failure can't come from never having left the menu.
        /// </summary>
        static Play Fight()
        {
            var play = Play.Menu().Fight();
            Assert.Equal("GameScene01", play.Scene);
            return play;
        }

        [Fact]
        public void ACrackGivesTheRoundToTheOtherEggAndTheNextRoundLoads()
        {
            var play = Fight();
            var match = MatchManager.Instance;
            int roundsEnded = 0;
            // RoundEnded is static, so this counter sees every round end raised while the test
            // runs; the assertion below expects exactly one for one crack.
            MatchManager.RoundEnded += () => roundsEnded++;
            // Keeps the first round's manager so the test can later prove that a new round loaded
            // a different instance.
            var firstScene = GameManager.Instance;
            Play.Crack(GameManager.Instance.EggControllerOpponent);
            // The match result is calculated directly after the crack, before any wait, so the win
            // count and flags can be checked at once.
            MatchManager.Instance.MatchEndCalculation();
            Assert.False(GameManager.GameInProgress);
            Assert.True(MatchManager.LastWinnerWasUser);
            Assert.Equal(1, match.Player1WinCount);
            Assert.Equal(1, roundsEnded);
            Assert.Equal("KoTexture", FightTextController.Instance.FightTextSprite.sprite2D.name);
            // Five seconds of game time are enough for the next round to load; RoundCount then
            // reads 2 and the match is not over.
            play.Do("wait 5");
            Assert.NotSame(firstScene, GameManager.Instance);
            Assert.Equal(2, match.RoundCount);
            Assert.False(MatchManager.isGameEnd);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ATimeoutIsDecidedByTheShareOfHealth()
        {
            var play = Fight();
            var user = GameManager.Instance.EggControllerUser;
            var opponent = GameManager.Instance.EggControllerOpponent;
            // Without the AI's dive kick the opponent can't change either health while the timer
            // runs out.
            opponent.GetComponentInChildren<EggAIDiveKick>().enabled = false;
            // The player keeps 70% of its health at most, the opponent 80% of half the player's: fewer points, a larger share.
            user.healthReduce(new EggController.HealthReductionMessage(user.MaxHealth * 3 / 10, user.transform.position));
            // With MaxHealth 100 the user drops to 70, so the opponent's MaxHealth becomes 35 and
            // its health is cut to 28. That is 80% of 35 against the user's 70%, yet fewer points.
            opponent.MaxHealth = user.Health / 2;
            opponent.healthReduce(new EggController.HealthReductionMessage(opponent.Health - opponent.MaxHealth * 4 / 5, opponent.transform.position));
            Assert.True(opponent.Health < user.Health);
            while (GameManager.GameInProgress) play.Do("wait 1");
            Assert.Equal(0, GameManager.TimeReaminingForEndOfRound);
            Assert.False(MatchManager.LastWinnerWasUser);
            Assert.Equal("TimeOutTexture", FightTextController.Instance.FightTextSprite.sprite2D.name);
            // The player's bar shows the share of health left, the same ratio that decided the
            // timeout.
            Assert.Equal(user.Health / user.MaxHealth, MatchCountShowHandler.Instance.PlayerHealthBar.getFillRate());
        }

        [Fact]
        public void TwoRoundWinsEndTheMatchOnceWithTheUserAsWinner()
        {
            var play = Fight();
            int ended = 0;
            // Counts GameEnded so the test can show that it fires once, even after further waits.
            MatchManager.GameEnded += () => ended++;
            // Kept to check the fighter's heat once the match is over.
            var guy = UserManager.Instance.ChoosenEggGuy;
            Play.Crack(GameManager.Instance.EggControllerOpponent);
            // Ready waits until the second round runs and no super power or immunity is on, so the
            // next crack is not ignored.
            play.Do("wait 5").Ready();
            Play.Crack(GameManager.Instance.EggControllerOpponent);
            MatchManager.Instance.MatchEndCalculation();
            play.Do("wait 5");
            Assert.True(MatchManager.isGameEnd);
            Assert.Equal(1, ended);
            Assert.True(MatchManager.Instance.DidUserWin());
            // After one match the fighter's heat equals one HeatPerEnergy step, compared to 3
            // decimal places.
            Assert.Equal(guy.HeatPerEnergy, guy.CurrentHeat, 3);
            Assert.True(GameObject.Find("EndGamePanel") != null);
            play.Do("wait 3");
            // Three more seconds with the end panel open must not raise GameEnded again.
            Assert.Equal(1, ended);
            // One match played and won gives a ratio of exactly 1.
            Assert.Equal(1f, MatchManager.GetWinRatio());
        }
    }
}
