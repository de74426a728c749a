// Stand-in for the Everyplay recording plug-in (device recording and video service, plain): recording is supported;
// start, stop and metadata are kept (pause and resume change nothing); TakeThumbnail raises ThumbnailTextureReady; PlayLastRecording
// with a recording prints the video's metadata and raises UploadDidStart then UploadDidComplete.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    public delegate void ThumbnailTextureReadyDelegate(Texture2D texture, bool portrait);
    public delegate void UploadDidStartDelegate(int videoId);
    public delegate void UploadDidCompleteDelegate(int videoId);
    public static event ThumbnailTextureReadyDelegate ThumbnailTextureReady;
    public static event UploadDidStartDelegate UploadDidStart;
    public static event UploadDidCompleteDelegate UploadDidComplete;

    static bool IsRecording, HasRecording;
    static Dictionary<string, object> Metadata = new Dictionary<string, object>();
    static Texture2D thumbnailTarget;
    static int videos;

    public static void Reset() { ThumbnailTextureReady = null; UploadDidStart = null; UploadDidComplete = null; IsRecording = HasRecording = false; Metadata = new Dictionary<string, object>(); videos = 0; }
    public static bool IsRecordingSupported() => true;
    public static bool IsSupported() => true;
    /// <summary>
    /// The flag is ignored here, while the Everyplay plug-in uses it to turn recording off on
    /// single-core devices.
    /// </summary>
    public static void SetDisableSingleCoreDevices(bool v) { }
    public static void SetThumbnailTargetTexture(Texture2D t) => thumbnailTarget = t;
    public static void StartRecording() { IsRecording = true; HasRecording = false; Metadata = new Dictionary<string, object>(); }
    public static void StopRecording() { if (IsRecording) HasRecording = true; IsRecording = false; }
    public static void PauseRecording() { }
    public static void ResumeRecording() { }
    public static void SetMetadata(Dictionary<string, object> data) { foreach (var kv in data) Metadata[kv.Key] = kv.Value; }
    public static void TakeThumbnail() => ThumbnailTextureReady?.Invoke(thumbnailTarget ?? new Texture2D(195, 110), false);
    public static void PlayLastRecording()
    {
        if (!HasRecording) return;
        int id = ++videos;
        Debug.Log("[Everyplay] uploading video " + id + ": " + string.Join(", ", System.Linq.Enumerable.Select(Metadata, kv => kv.Key + " " + kv.Value)));
        UploadDidStart?.Invoke(id);
        UploadDidComplete?.Invoke(id);
    }
    /// <summary>
    /// This only writes a log line, while the Everyplay plug-in opens its community view over the
    /// game.
    /// </summary>
    public static void Show() => Debug.Log("[Everyplay] community shown");
}
