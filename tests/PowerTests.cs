/*
 * Tests each race's super power in a live round. FightAs opens the race, starts the fight and
 * disables the opponent's dive kick. It then waits until no power is running and the user isn't
 * frozen, so the AI's opening power doesn't mix with the one under test. The tests fill the user's
 * bar through GameEventManager, press the power button and tap the opponent's screen position.
 * Afterwards they read health, the static power flags and the egg's rigidbody.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PowerTests
    {
        static Play FightAs(RaceTypes race)
        {
            // Level 20 and a bought race are set in setup, before the login, so the race card is
            // open when the strip is reached.
            var play = Play.Menu(() => { ObjManager.CurrentLevel = 20; Play.One<EggTypeManager>().EggRace[(int)race].isBought = true; });
            play.Race(race.ToString()).Do("click EggCard0/Button", "wait 1", "click FightButton");
            while (!GameManager.GameInProgress) play.Do("wait 0.1");
            Assert.Equal(race, GameManager.Instance.EggControllerUser.SelectedEgg.Race.RaceType);
            GameManager.Instance.EggControllerOpponent.GetComponentInChildren<EggAIDiveKick>().enabled = false;
            while (EggSuperPowerController.PowerActive || GameManager.Instance.EggControllerUser.SuperPowerController.Frozen) play.Do("wait 0.1");
            return play;
        }

        [Fact]
        public void AFullBarStartsThePlayersPowerWhichEndsAndFreesTheEgg()
        {
            var play = FightAs(RaceTypes.Chicken);
            var user = GameManager.Instance.EggControllerUser;
            // Half a bar is not enough, so the first press starts nothing.
            user.SuperComboFillPercent = 0.5f;
            play.Do("click PowerButton");
            Assert.False(EggSuperPowerController.PowerActive);
            GameEventManager.TriggerSuperBarFillUser(1);
            // A full bar makes the same press start the user's power within half a second.
            play.Do("click PowerButton", "wait 0.5");
            Assert.True(EggSuperPowerController.PowerActive);
            Assert.True(EggSuperPowerController.LastPowerWasUser);
            // The bar is emptied and the UseSuperPower counter saved in prefs has grown.
            Assert.True(user.SuperComboFillPercent < 0.1f);
            Assert.True(CryptoPlayerPrefs.GetInt("UseSuperPower") > 0);
            while (EggSuperPowerController.PowerActive) play.Do("wait 0.5");
            Assert.False(user.SuperPowerController.Frozen);
            Assert.False(user.GetComponent<Rigidbody>().isKinematic);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheSnakesPowerEndsAfterAJumpFromUnderTheGroundAndTheEggLandsAgain()
        {
            var play = FightAs(RaceTypes.Snake);
            var user = GameManager.Instance.EggControllerUser;
            GameEventManager.TriggerSuperBarFillUser(1);
            play.Do("click PowerButton", "wait 1.5");
            // Converts the opponent's world position into screen pixels; F0 rounds them to whole
            // numbers for the tap command.
            var target = Camera.main.WorldToScreenPoint(GameManager.Instance.EggControllerOpponent.transform.position);
            play.Do($"tap {target.x:F0} {target.y:F0}", "wait 0.1");
            // Right after the tap the egg has risen above -10.4.
            Assert.True(user.transform.position.y > -10.4f);
            play.Do("wait 6");
            Assert.False(EggSuperPowerController.PowerActive);
            play.Do("wait 1");
            Assert.False(user.GetComponent<Rigidbody>().isKinematic);
            // A second after the power ends the egg is physical again and stands between 0.5 and 3
            // above the origin.
            Assert.InRange(user.transform.position.y, 0.5f, 3f);
        }

        [Fact]
        public void TheChameleonsHitDizziesTheOpponentAndEndsThePowerEarly()
        {
            var play = FightAs(RaceTypes.Chameleon);
            GameEventManager.TriggerSuperBarFillUser(1);
            play.Do("click PowerButton", "wait 0.5");
            var user = GameManager.Instance.EggControllerUser;
            var opponent = GameManager.Instance.EggControllerOpponent;
            float health = user.Health;
            // While the Chameleon's power is on, a 10-point hit on the user takes no health.
            user.healthReduce(new EggController.HealthReductionMessage(10, user.transform.position));
            Assert.Equal(health, user.Health);
            // Hitting the opponent dizzies it and ends the power at once.
            opponent.healthReduce(new EggController.HealthReductionMessage(5, opponent.transform.position));
            Assert.True(opponent.SuperPowerController.FrozenFromDizzy);
            Assert.False(EggSuperPowerController.PowerActive);
        }

        [Theory]
        [InlineData(RaceTypes.Penguin)]
        [InlineData(RaceTypes.Duck)]
        public void ThePowersHitsAimedAtTheOpponentHurtItAndNotTheirOwner(RaceTypes race)
        {
            // Runs once for the Penguin and once for the Duck.
            var play = FightAs(race);
            var user = GameManager.Instance.EggControllerUser;
            var opponent = GameManager.Instance.EggControllerOpponent;
            float userHealth = user.Health, opponentHealth = opponent.Health;
            GameEventManager.TriggerSuperBarFillUser(1);
            play.Do("click PowerButton", "wait 0.5");
            // Keeps tapping the opponent every 0.3 seconds for as long as the power lasts.
            while (EggSuperPowerController.PowerActive)
            {
                var target = Camera.main.WorldToScreenPoint(opponent.transform.position);
                play.Do($"tap {target.x:F0} {target.y:F0}", "wait 0.3");
            }
            play.Do("wait 5");
            Assert.Equal(userHealth, user.Health);
            Assert.True(opponent.Health < opponentHealth);
            // Five more seconds after the power must leave no kamikaze handler in the scene.
            Assert.Empty(Object.FindObjectsOfType<PenguenKamikazeHandler>());
        }
    }
}
