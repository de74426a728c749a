/*
 * Ties Everyplay gameplay recording to the match flow. Start points thumbnails at a 195×110
 * texture and subscribes to the thumbnail, upload and game-end events. A finished game stops
 * recording and attaches both races and both scores as metadata, and loading the main menu scene
 * also stops recording. Finished uploads raise VideoUploadComplete, and each ready thumbnail is
 * kept in Thumbnail and passed to OnThumbnailReady.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EveryplayHelper : Singleton<EveryplayHelper> {
    public delegate void EventHandler(Texture2D texture);
    public static GameEventManager.GameEvent VideoUploadComplete;

    public static event EventHandler OnThumbnailReady;
    public static Texture2D Thumbnail;

    bool RewardCanBeGiven;

    public static bool IsSupported {
        get { return Everyplay.IsRecordingSupported(); }
    }

    void Start() {
        var texture = new Texture2D(195, 110);
        Everyplay.SetThumbnailTargetTexture(texture);

        Everyplay.ThumbnailTextureReady += Everyplay_ThumbnailTextureReady;
        Everyplay.UploadDidStart += HandleUploadDidStart;
        Everyplay.UploadDidComplete += HandleUploadDidComplete;

        MatchManager.GameEnded += HandleGameEnded;
        // Recording is turned off on single-core devices.
        Everyplay.SetDisableSingleCoreDevices(true);

        SceneManager.sceneLoaded += SceneLoaded;
    }

    new void OnDestroy() {
        // Detaches the scene handler so a destroyed instance no longer reacts to scene loads.
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    void SceneLoaded(Scene arg0, LoadSceneMode arg1) {
        if (arg0.name == "MainMenu01") {
            Everyplay.StopRecording();
        }
    }

    private void HandleGameEnded() {
        // Win counts from MatchManager become the player and opponent scores in the video
        // metadata.
        StopRecording(MatchManager.Instance.Player1WinCount, MatchManager.Instance.Player2WinCount);
        RewardCanBeGiven = true;
    }

    void HandleUploadDidStart(int videoId) {
        if (RewardCanBeGiven) {
            RewardCanBeGiven = false;
        }


        // The two upload stages are reported to analytics under separate labels.
        AnalyticsManager.AddCredit("EveryPlay:UploadDidStart");
    }

    void HandleUploadDidComplete(int videoId) {
        if (VideoUploadComplete != null) {
            VideoUploadComplete();
        }
        AnalyticsManager.AddCredit("EveryPlay:UploadDidComplete");
    }

    public static void StartRecording() {
        // Recording calls are skipped on devices where Everyplay cannot record.
        if (IsSupported) {
            Everyplay.StartRecording();
        }
    }

    public static void StopRecording(int playerScore, int opponentScore) {
        if (IsSupported) {
            Everyplay.StopRecording();

            var metaData = new Dictionary<string, object>();
            metaData.Add("Player_Race", Singleton<UserManager>.Instance.ChoosenEggGuy.Race.RaceType.ToString());
            metaData.Add("Opponent_Race", Singleton<OpponentManager>.Instance.CurrentOpponent.OpponentEggGuy.Race.RaceType.ToString());
            metaData.Add("Player_Score", playerScore);
            metaData.Add("Opponent_Score", opponentScore);
            // Only a strictly higher player score counts as won, so a 2-2 tie is tagged lost.
            metaData.Add("Outcome", playerScore > opponentScore ? "won" : "lost");

            Everyplay.SetMetadata(metaData);
        }
    }

    public static void TakeThumbnail() {
        Everyplay.TakeThumbnail();
    }

    void Everyplay_ThumbnailTextureReady(Texture2D texture, bool portrait) {
        // Kept statically so code that subscribes later can still read the last thumbnail.
        Thumbnail = texture;

        if (OnThumbnailReady != null) {
            OnThumbnailReady(texture);
        }
    }


}
