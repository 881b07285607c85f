/*
 * Keeps the player's progress in one lazily created singleton and persists it to PlayerPrefs.
 * Saving serializes the singleton to JSON with Newtonsoft, encrypts it with Rijndael in CBC mode
 * and stores it as Base64. Loading reverses these steps and swaps the singleton for the loaded
 * object. Score and star fields marked JsonIgnore live only for the session.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;

public class GameProgress {

    private static GameProgress instance;

    private static readonly string PasswordHash = "PASSWORD_PLACEHOLDER";
    private static readonly string SaltKey = "SALT_PLACEHOLDER";
    private static readonly string VIKey = "IV_PLACEHOLDER16";

    public static GameProgress Instance
    {
        get
        {
            if (instance == null)
            {
                // The first access builds the default state, with three songs at zero score and
                // stars, and zero lives and notes.
                instance = new GameProgress(true);
            }
            return instance;
        }       
    }

    public List<SongProgress> listSong { get; set; }
    public int removeAds;

    public int lives { get; set; }
    public double lastTimeIncLive { get; set; }

    public int notes { get; set; }

    public double lastTimeLogin { get; set; }

    [JsonIgnore]
    public int currentScore;
    [JsonIgnore]
    public int currentStar;

    /// <summary>
    /// Newtonsoft calls this empty constructor, so a loaded object holds only what the JSON
    /// contains and never gets the default songs.
    /// </summary>
    [JsonConstructor]
    GameProgress() { 
    }

    GameProgress(bool isInit)
    {
        listSong = new List<SongProgress>();
        removeAds = 0;
        lives = 0;
        notes = 0;
        currentScore = 0;
        currentStar = 0;
        SongProgress data = new SongProgress();
        data.bestScore = 0;
        data.numStar = 0;
        data.songName = "Away In A Manger";
        listSong.Add(data);
        data = new SongProgress();
        data.bestScore = 0;
        data.numStar = 0;
        data.songName = "Brother John";
        listSong.Add(data);
        data = new SongProgress();
        data.bestScore = 0;
        data.numStar = 0;
        data.songName = "Danse Brandebourgeoise";
        listSong.Add(data);
        removeAds = 0;
    }


    string Encrypt(string data)
    {
        byte[] clearBytes = Encoding.UTF8.GetBytes(data);
        // The key is 32 bytes derived from the password and salt, and the IV is the ASCII bytes of
        // VIKey. Decrypt derives them the same way, so both methods must change together.
        byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);
        var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
        ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));

        byte[] cipherBytes; 
        using (MemoryStream ms = new MemoryStream())
        {
            using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            {
                cs.Write(clearBytes, 0, clearBytes.Length);
                cs.FlushFinalBlock();
                // The bytes are read after FlushFinalBlock so the final zero-padded block is
                // included.
                cipherBytes = ms.ToArray();
                cs.Close();
            }
            ms.Close();
        }
        return Convert.ToBase64String(cipherBytes);
    }

    string Decrypt(string encryptedText)
    {
        byte[] cipheredBytes = Convert.FromBase64String(encryptedText);
        byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);
        var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };
        ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));
        MemoryStream ms = new MemoryStream(cipheredBytes);
        CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
        // The buffer is sized to the ciphertext. The trailing NULs that are trimmed below are the
        // zero padding Encrypt added.
        byte[] buffer = new byte[cipheredBytes.Length];
        int n = cs.Read(buffer, 0, buffer.Length);
        ms.Close();
        cs.Close();
        return Encoding.UTF8.GetString(buffer, 0, n).TrimEnd("\0".ToCharArray());
    }
    public void LoadGameProgess()
    {
        string encrypStr = PlayerPrefs.GetString(Constant.PREF_GAMEPROGRESS, string.Empty);
        string jsonString = Decrypt(encrypStr);
        Debug.Log("Load: " + jsonString);
        GameProgress loadedProgress = JsonConvert.DeserializeObject<GameProgress>(jsonString);
        // When deserialization returns null, the existing instance stays. Otherwise, references
        // taken earlier from Instance still point at the old object.
        if (loadedProgress != null)
        {
            instance = loadedProgress;
        }
    }

    public void SaveGameProgress()
    {
        // Serializes the static instance, not this, so it saves whatever Instance currently
        // returns.
        string jsonString = JsonConvert.SerializeObject(instance);
        Debug.Log("Save: " + jsonString);
        string encrypStr = Encrypt(jsonString);
        PlayerPrefs.SetString(Constant.PREF_GAMEPROGRESS, encrypStr);
    }

    public bool IsFreeAds()
    {
        // Ad-free holds only when removeAds equals exactly this value. Any other value counts as
        // showing ads.
        return removeAds == 1991;
    }

    public void SetFreeAds()
    {
        // Only the in-memory field changes here. SaveGameProgress must be called to keep it.
        removeAds = 1991;
        GoogleAdsManager.instance.DestroyBanner();
    }
}
