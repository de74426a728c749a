/*
 * Covers the race strip and the fighter cards on the menu. Menu sets gold and level in setup
 * before the login, then tests move to a race, buy or pick fighters and read YesNoHandle,
 * StoreHandler, EggTypeManager and UserManager. Prices are read from the race data, so the
 * asserted amounts follow whatever the race data holds. Heat on a chosen fighter drives the
 * countdown label and the cool-down button.
 */
using Host;
using UnityEngine;
using Xunit;
using Stage = MainMenuHandler.MenuStages;

namespace Tests
{
    public class SelectionTests
    {
        /// <summary>
        /// Gold and level are written once the managers have started and before the login, so the
        /// menu shows them.
        /// </summary>
        static Play Menu(int gold, int level = 1)
        {
            return Play.Menu(() => { UserManager.GoldCount = gold; ObjManager.CurrentLevel = level; });
        }

        [Fact]
        public void ABoughtRaceOpensItsFightersAndABoughtFighterOpensTheFightButton()
        {
            // A flick right past the first race stays on it.
            var play = Menu(0).Do("click PlayButton", "wait 2", "drag ChickenCard 1000", "wait 2", "click ChickenCard", "wait 1");
            Assert.Equal(Stage.EggSelect, MainMenuHandler.Instance.CurrentStage);
            Assert.Equal("Chicken", GameObject.Find("NameLabel").GetComponent<UILabel>().text);
            var chicken = Play.One<EggTypeManager>().EggRace[0];
            play.Do("click EggCard0/Button", "wait 1");
            // Clicking the first card makes that fighter the chosen one and unlocks the fight
            // button.
            Assert.Same(chicken.GuyList[0], UserManager.Instance.ChoosenEggGuy);
            Assert.False(MainMenuHandler.Instance.FightButtonLocked);
            // The precision argument rounds both numbers to one decimal place before comparing.
            Assert.Equal(100, MainMenuHandler.Instance.FightButton.transform.localPosition.y, 1);
        }

        [Fact]
        public void BuyingARaceAndAFighterWithGold()
        {
            // The Duck is not bought, so reaching it opens the buy dialog with its price.
            var play = Menu(2000, level: 5).Race("Duck");
            var duck = Play.One<EggTypeManager>().EggRace[1];
            Assert.Equal(duck.Price + " gold", YesNoHandle.Instance.PriceLabel.text);
            play.Do("click YesButton", "wait 1");
            Assert.True(duck.isBought);
            Assert.Equal(2000 - duck.Price, UserManager.GoldCount);
            Assert.Equal(Stage.EggSelect, MainMenuHandler.Instance.CurrentStage);
            int gold = UserManager.GoldCount;
            // The Duck's second fighter is bought and chosen at once. Its index is stored as the
            // last chosen one.
            play.Do("click EggCard1/Button", "click YesButton", "wait 1");
            Assert.True(duck.GuyList[1].isBought);
            Assert.Equal(gold - duck.GuyList[1].Price, UserManager.GoldCount);
            Assert.Same(duck.GuyList[1], UserManager.Instance.ChoosenEggGuy);
            Assert.Equal(1, duck.LastChoosenGuyIndex);
            // The purchase must be read back from the save after a restart.
            play = play.Restart().Do("wait 1");
            Assert.True(Play.One<EggTypeManager>().EggRace[1].GuyList[1].isBought);
        }

        [Fact]
        public void TooLittleGoldTakesNothingAndOpensTheShop()
        {
            // 50 gold is below the Duck's price, so the shop opens instead of the dialog and shows
            // the amount missing.
            var play = Menu(50, level: 3).Race("Duck");
            var duck = Play.One<EggTypeManager>().EggRace[1];
            Assert.False(duck.isBought);
            Assert.Equal(50, UserManager.GoldCount);
            Assert.False(YesNoHandle.Instance.Dialog.activeSelf);
            Assert.True(StoreHandler.Instance.ShopPanel.activeSelf);
            Assert.Equal((duck.Price - 50).ToString(), StoreHandler.Instance.MissingLabel.text);
            Assert.Equal("500", StoreHandler.Instance.Cards[0].AmountLabel.text);
        }

        [Fact]
        public void AHotCardCountsDownToItsNextUnitWithoutCheckingEarly()
        {
            var play = Menu(0);
            // The heat is set before the race is opened, so the card's label starts from it.
            UserManager.Instance.ChoosenEggGuy.CurrentHeat = 25 / 30f;
            play.Race("Chicken");
            var label = GameHost.Find("EggCard0/ClearItems/HeatLabel").GetComponent<UILabel>();
            var left = System.TimeSpan.Parse(label.text);
            // 25 of the Chicken's 30 minutes are left, so the next unit cools in 5 minutes: no check resets the count before.
            play.Do("wait 60");
            Assert.InRange((left - System.TimeSpan.Parse(label.text)).TotalSeconds, 58, 62);
        }

        [Fact]
        public void CoolingAHotFighterTakesTheEnergyAndClearsTheHeat()
        {
            var play = Menu(0);
            var guy = UserManager.Instance.ChoosenEggGuy;
            // A heat of 1 shows the cool-down button on the card.
            guy.CurrentHeat = 1;
            UserManager.EnergyCount = 5;
            play.Race("Chicken");
            Assert.True(GameObject.Find("CoolDownButton") != null);
            play.Do("click CoolDownButton", "wait 1");
            Assert.Equal(0, guy.CurrentHeat);
            // Cooling costs the race's EnergyNeededToClean, clears the heat and removes the
            // button.
            Assert.Equal(5 - guy.Race.EnergyNeededToClean, UserManager.EnergyCount);
            Assert.Null(GameObject.Find("CoolDownButton"));
            Assert.Equal(100, MainMenuHandler.Instance.FightButton.transform.localPosition.y, 1);
        }
    }
}
