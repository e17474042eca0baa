// Stand-in for ZPlayerPrefs (encrypted PlayerPrefs): keeps what it is told in PlayerPrefs, without
// the encryption.
using UnityEngine;

public static class ZPlayerPrefs
{
    public static void Initialize(string password, string salt)
    {
    }

    public static bool HasKey(string key) => PlayerPrefs.HasKey(key);

    public static int GetInt(string key) => PlayerPrefs.GetInt(key);

    public static string GetString(string key) => PlayerPrefs.GetString(key);

    public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);

    public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);

    public static void Save() => PlayerPrefs.Save();
}
