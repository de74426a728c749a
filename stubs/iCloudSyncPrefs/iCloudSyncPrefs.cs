// Stand-in for the iCloudSyncPrefs plug-in: a string store kept through PlayerPrefs on this device (no cloud).
using UnityEngine;

public static class iCloudSyncPrefs
{
    public static bool HasKey(string key) => PlayerPrefs.HasKey("iCloud." + key);
    public static string GetString(string key, string def = "") => PlayerPrefs.GetString("iCloud." + key, def);
    public static void SetString(string key, string value) => PlayerPrefs.SetString("iCloud." + key, value);
}
