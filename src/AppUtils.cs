using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class AppUtils
{
    /// <summary>
    /// AES with a key derived from the key string; the random IV leads the Base64 text.
    /// </summary>
    public static string Encrypt(string text, string key)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(data).ToArray());
        }
    }

    /// <summary>
    /// Throws CryptographicException when the key is not the one that encrypted the text.
    /// </summary>
    public static string Decrypt(string text, string key)
    {
        byte[] data = Convert.FromBase64String(text);
        using (Aes aes = Aes.Create())
        {
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.Skip(16).ToArray(), data.Take(16).ToArray()));
        }
    }

    /// <summary>
    /// FNV-1a: the same on every run, unlike string.GetHashCode, so cache file names last.
    /// </summary>
    public static int GetHashInt(string text)
    {
        uint hash = 2166136261;
        foreach (char c in text)
        {
            hash = (hash ^ c) * 16777619;
        }
        return (int)hash;
    }

    /// <summary>
    /// The cache rule of SettingHandler.GetCachedWWW: the file persistentDataPath/GetHashInt(url) is
    /// read unless it is missing or older than 300 hours. onLoad gets (www, filePath, isWeb).
    /// </summary>
    public static void GetCachedWWW(string url, Action<WWW, string, bool> onLoad)
    {
        string filePath = Application.persistentDataPath + "/" + GetHashInt(url);
        bool useCached = File.Exists(filePath) && DateTime.UtcNow.Subtract(File.GetLastWriteTimeUtc(filePath)).TotalHours <= 300;
        onLoad(useCached ? new WWW("file:///" + filePath) : new WWW(url), filePath, !useCached);
    }

    /// <summary>
    /// Level 1 at no spins; each level needs 100 more spins than the one before (100, 200, ...).
    /// percent is the way to the next level, from 0 to 1.
    /// </summary>
    public static int GetLevel(int totalSpins, out float percent)
    {
        int level = 1;
        int need = 100;
        while (totalSpins >= need)
        {
            totalSpins -= need;
            level++;
            need += 100;
        }
        percent = totalSpins / (float)need;
        return level;
    }

    public static int GetCoins()
    {
        return PlayerPrefs.GetInt("Coint", 0);
    }

    /// <summary>
    /// Stored at once; when signed in, the progress goes to the server and onComplete tells whether
    /// it arrived.
    /// </summary>
    public static void SetCoins(int coins, Action<bool> onComplete)
    {
        PlayerPrefs.SetInt("Coint", coins);
        if (Define.currentUser == null)
        {
            onComplete(true);
            return;
        }
        RequestClient.Instance.UpdateUser(PlayerPrefs.GetInt("BestScore", 0), 0, coins, PlayerPrefs.GetString("Spinners", string.Empty), PlayerPrefs.GetInt("TotalSpin", 0), (bool success, string data, long responseCode) =>
        {
            onComplete(success);
        });
    }

    /// <summary>
    /// "Spinners" holds the owned ids, comma-separated; an id is category_id followed by type_id.
    /// </summary>
    public static void SetOwnSpinners(string id)
    {
        string spinners = PlayerPrefs.GetString("Spinners", string.Empty);
        PlayerPrefs.SetString("Spinners", string.IsNullOrEmpty(spinners) ? id : spinners + "," + id);
        if (Define.currentUser != null)
        {
            RequestClient.Instance.AddSpinner(id, null);
        }
    }

    /// <summary>
    /// Loads the catalogue into Define.fidgets and sorts it by category_id into the groups: the owned
    /// fidgets (in "Spinners") into purchasedFidgetGroups, the rest into fidgetGroups.
    /// </summary>
    public static void GetConfigFile(Action<bool> onComplete)
    {
        RequestClient.Instance.GetListSpinner((bool success, string data, long responseCode) =>
        {
            if (!success)
            {
                onComplete(false);
                return;
            }
            string[] owned = PlayerPrefs.GetString("Spinners", string.Empty).Split(',');
            Define.fidgets = JsonHelper.FromJsonToList<Fidget>(data);
            Define.fidgetGroups = new List<List<Fidget>>();
            Define.purchasedFidgetGroups = new List<List<Fidget>>();
            foreach (Fidget fidget in Define.fidgets)
            {
                while (Define.fidgetGroups.Count <= fidget.category_id)
                {
                    Define.fidgetGroups.Add(new List<Fidget>());
                    Define.purchasedFidgetGroups.Add(new List<Fidget>());
                }
                fidget.purchased = owned.Contains(fidget.category_id + string.Empty + fidget.type_id);
                (fidget.purchased ? Define.purchasedFidgetGroups : Define.fidgetGroups)[fidget.category_id].Add(fidget);
            }
            onComplete(true);
        });
    }

    /// <summary>
    /// While playing offline (LogInType 2), keeps the progress as the offline user.
    /// </summary>
    public static void UpdateOfflineUser()
    {
        if (PlayerPrefs.GetInt("LogInType", -1) != 2)
        {
            return;
        }
        User user = new User();
        user.spinner = PlayerPrefs.GetString("Spinners", string.Empty);
        user.coin = GetCoins();
        user.level = PlayerPrefs.GetInt("TotalSpin", 0);
        user.best_score = PlayerPrefs.GetInt("BestScore", 0);
        user.remove_ads = PlayerPrefs.GetInt("RemoveAds", 0) == 1;
        PlayerPrefs.SetString("OfflineUser", JsonUtility.ToJson(user));
    }

    /// <summary>
    /// The offline user, or null when none was kept.
    /// </summary>
    public static void GetUserData(Action<User> onComplete)
    {
        string data = PlayerPrefs.GetString("OfflineUser", string.Empty);
        onComplete(string.IsNullOrEmpty(data) ? null : JsonUtility.FromJson<User>(data));
    }

    public static void ResetUser()
    {
        foreach (string key in new string[] { "LogInType", "Email", "Password", "FBToken" })
        {
            PlayerPrefs.DeleteKey(key);
        }
    }

    public static void ResetInfo()
    {
        foreach (string key in new string[] { "Spinners", "Coint", "TotalSpin", "BestScore", "RemoveAds" })
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
