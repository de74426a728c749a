/*
 * Checks the main menu's stage machine, its quit dialog and its settings. Every test starts as a
 * returning player past the login choice and sends click, key and wait commands to the host. It
 * then reads MainMenuHandler.CurrentStage, panel visibility, and static audio and localization
 * values. Settings are checked again after Restart, which flushes and reloads the same save
 * folder.
 */
using UnityEngine;
using Xunit;
using Stage = MainMenuHandler.MenuStages;

namespace Tests
{
    public class MenuTests
    {
        static Play Menu() => Play.Menu();

        [Fact]
        public void BackAndEscapeStepBackThroughTheStages()
        {
            var play = Menu();
            var menu = MainMenuHandler.Instance;
            // The play button moves from Start to RaceSelect and opens the character panel in
            // single-player mode.
            play.Do("click PlayButton", "wait 1");
            Assert.Equal(Stage.RaceSelect, menu.CurrentStage);
            Assert.True(menu.CharacterSelectionPanel.activeSelf);
            Assert.Equal(MatchManager.GameType.Single, MatchManager.CurrentGameMode);
            // Jumps straight to EggSelect, without choosing a race, so that Escape alone can be
            // shown to step back one stage.
            menu.GoToState(Stage.EggSelect);
            play.Do("key Escape");
            Assert.Equal(Stage.RaceSelect, menu.CurrentStage);
            play.Do("click BackButton", "wait 1");
            Assert.Equal(Stage.Start, menu.CurrentStage);
            Assert.False(menu.CharacterSelectionPanel.activeSelf);
            // Back from Start leads to LogIn and shows the login buttons again.
            play.Do("click BackButton", "wait 1.5");
            Assert.Equal(Stage.LogIn, menu.CurrentStage);
            Assert.True(menu.LoginButtons.activeSelf);
            // LogIn is the first stage, so a further Back leaves the stage unchanged.
            play.Do("click BackButton");
            Assert.Equal(Stage.LogIn, menu.CurrentStage);
        }

        [Fact]
        public void EscapeOnStartAsksToQuitAndOnlyYesQuits()
        {
            // Escape on the Start stage opens the yes/no dialog with the quit question.
            var play = Menu().Do("key Escape");
            Assert.True(YesNoHandle.Instance.Dialog.activeSelf);
            Assert.Equal("Do you want to quit?", YesNoHandle.Instance.QuestionLabel.text);
            play.Do("click NoButton");
            Assert.False(YesNoHandle.Instance.Dialog.activeSelf);
            // Answering No closes the dialog and must leave no quit request behind.
            Assert.False(Engine.QuitRequested);
            play.Do("key Escape", "click YesButton");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void SoundMusicAndLanguageAreKeptAcrossARestart()
        {
            // The side menu must open before the sound and language buttons can be clicked. One
            // click mutes the listener and one switches the language to Turkish.
            var play = Menu().Do("click SideMenuButton", "wait 1", "click SoundButton", "click LanguageButton");
            Assert.Equal(0, AudioListener.volume);
            Assert.Equal("Turkish", Localization.language);
            Assert.Equal("Tavuk", Localization.Get("Chicken"));
            // The six-second wait after the restart gives the game time to load the saved settings
            // before they are read.
            play = play.Restart().Do("wait 6");
            Assert.Equal(0, AudioListener.volume);
            Assert.False(MusicManager.Instance.IsMusicOn);
            Assert.Equal(SystemLanguage.Turkish, FacebookManager.LanguageToUse);
            // The music button's first child shows its state through the sprite's name, checked
            // here after the reload.
            Assert.Equal("MusicIcons1", MainMenuHandler.Instance.MusicButton.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D.name);
            // Sound back on brings the music back: the player's music choice was kept.
            play.Do("click LoginGuest", "wait 2", "click SideMenuButton", "wait 1", "click SoundButton");
            Assert.Equal(1, AudioListener.volume);
            Assert.True(MusicManager.Instance.GetComponent<AudioSource>().isPlaying);
        }
    }
}
