// Stand-in for the CryptoPlayerPrefs, CryptoPlayerPrefsX plug-ins: stores kept through
// PlayerPrefs (no encryption), with defaults for missing keys.
using System;
using System.Globalization;
using UnityEngine;

public static class CryptoPlayerPrefs
{
    public static bool HasKey(string key) => PlayerPrefs.HasKey(key);
    public static void Save() => PlayerPrefs.Save();
    public static int GetInt(string key, int def = 0) => PlayerPrefs.GetInt(key, def);
    public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
    public static float GetFloat(string key, float def = 0) => PlayerPrefs.GetFloat(key, def);
    public static void SetFloat(string key, float value) => PlayerPrefs.SetFloat(key, value);
    public static string GetString(string key, string def = "") => PlayerPrefs.GetString(key, def);
    public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
    public static long GetLong(string key, long def = 0) =>
        long.TryParse(PlayerPrefs.GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : def;
    public static void SetLong(string key, long value) => PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
}

public static class CryptoPlayerPrefsX
{
    public static bool GetBool(string key, bool def = false) => PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : def;
    public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);
    public static string[] GetStringArray(string key)
    {
        string s = PlayerPrefs.GetString(key, null);
        return string.IsNullOrEmpty(s) ? new string[0] : s.Split('\n');
    }
}
