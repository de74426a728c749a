/*
 * Controls sound and background music and saves both switches in PlayerPrefs. Sound is turned on
 * or off through the global AudioListener volume. Music plays on this object's AudioSource only if
 * sound is on, OBJCPlugin reports no music playing, and the loaded level isn't index 0. Each scene
 * load picks a clip for that scene and reapplies the saved music choice. When the main menu is
 * loaded, the matching button icon is updated too.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// handle sound play
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    #region Public Members
    public AudioClip AfterMatchMenuMusic;
    public AudioClip IntroMusic;
    public AudioClip SceneFarmMusic;
    public AudioClip SceneIceMusic;
    public bool IsMusicOn { get; private set; }
    public bool IsSoundOn { get; private set; }
    #endregion

    #region Private Members
    AudioSource MusicPlayer;
    string LastSceneName = string.Empty;
    /// <summary>
    /// Stops SceneLoaded from acting before Start has found the AudioSource and applied the saved
    /// settings.
    /// </summary>
    bool initDone = false;
    private void Start()
    {
        MusicPlayer = GetComponent<AudioSource>();
        if (MusicPlayer == null)
        {
            Debug.LogError("AudioSource is not here !");
        }
        SceneManager.sceneLoaded += SceneLoaded;
        MusicPlayer.clip = IntroMusic;
        // Both flags start true so SetSoundOn and SetMusicOn run from a known state; SetSoundOn
        // also reapplies music.
        IsMusicOn = true;
        IsSoundOn = true;
        SetSoundOn(PlayerPrefs.GetInt("PlaySound", 1) == 1);
        SetMusicOn(PlayerPrefs.GetInt("PlayMusic", 1) == 1);
        initDone = true;
    }
    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
    }
    /// <summary>
    /// The requested value is what gets saved, not the value actually used. If sound is off, music
    /// stays off but the saved "on" is kept, so music comes back once sound is turned on again.
    /// </summary>
    public void SetMusicOn(bool On)
    {
        bool playMusic = On;
        if (!IsSoundOn || OBJCPlugin.IsMusicPlaying())
        {
            playMusic = false;
        }
        IsMusicOn = playMusic;

        // Level index 0 never plays music, even when music is on.
        if (playMusic && Application.loadedLevel != 0)
        {
            MusicPlayer.Play();
        }
        else
        {
            MusicPlayer.Stop();
        }

        PlayerPrefs.SetInt("PlayMusic", On ? 1 : 0);

        if (Application.loadedLevelName == "MainMenu01")
        {
            // Icon 0 shows music on and icon 1 shows it off, based on whether music is actually
            // playing.
            Singleton<MainMenuHandler>.Instance.MusicButton.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D =
            Singleton<MainMenuHandler>.Instance.MusicIcons[playMusic ? 0 : 1];
        }
    }
    public void SetSoundOn(bool On)
    {
        IsSoundOn = On;
        if (On)
        {
            AudioListener.volume = 1;
        }
        else
        {
            AudioListener.volume = 0;
        }
        PlayerPrefs.SetInt("PlaySound", On ? 1 : 0);
        if (Application.loadedLevelName == "MainMenu01")
        {
            Singleton<MainMenuHandler>.Instance.SoundButton.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D =
            Singleton<MainMenuHandler>.Instance.SoundIcons[On ? 0 : 1];
        }
        // Music follows sound, from the player's saved choice, which stays as it is.
        SetMusicOn(PlayerPrefs.GetInt("PlayMusic", 1) == 1);
    }
    public void StopMusicForVersus()
    {
        MusicPlayer.Stop();
    }
    /// <summary>
    /// Reapplies the saved music choice so the intro clip starts only if music is on.
    /// </summary>
    public void PlayEndGameMusic()
    {
        MusicPlayer.clip = IntroMusic;
        SetMusicOn(PlayerPrefs.GetInt("PlayMusic", 1) == 1);
    }
    /// <summary>
    /// load level backgrouddn musc clip
    /// </summary>
    /// <param name="arg0"></param>
    /// <param name="arg1"></param>
    void SceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (!initDone)
        {
            return;
        }
        AudioClip changeMusic = null;
        switch (arg0.name)
        {
            case "MainMenu01":
                // The main menu switches to after-match music only when arriving from a game
                // scene; other menu loads keep the current clip.
                if (LastSceneName == "GameScene01" || LastSceneName == "GameScene02")
                {
                    changeMusic = AfterMatchMenuMusic;
                }
                break;
            case "GameScene01":
                changeMusic = SceneFarmMusic;
                break;
            case "GameScene02":
                changeMusic = SceneIceMusic;
                break;
        }
        if (MusicPlayer.clip != changeMusic && changeMusic != null)
        {
            MusicPlayer.clip = changeMusic;
        }
        // Called every time with the saved choice so music restarts after a level change and still
        // obeys the level-0 and sound rules.
        SetMusicOn(PlayerPrefs.GetInt("PlayMusic", 1) == 1);
        // Recorded after the switch, so the next load can see which scene came before.
        LastSceneName = arg0.name;
    }
    #endregion
}
