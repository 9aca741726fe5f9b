/*
 * Holds one in-memory settings record for the app, loaded from the encrypted config file when the
 * singleton is built and written back by every setter. The static field creates the instance as
 * soon as the class is first touched. Its constructor loads the file and, when the stored version
 * differs, stamps the current version and saves.
 */
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public class SaveDataManager
{
    const string SaveVersion = "1.0.0";

    // 暗号鍵生成とセーブ時
    // Key : 32 byte
    // IV : 32 byte
    const string EncryptKey = "PLACEHOLDER_ENCRYPT_KEY_32_BYTES";
    const string EncryptIV = "PLACEHOLDER_ENCRYPT_IV_32_BYTES_";

    SaveData savedata = new SaveData();

    #region instance
    private SaveDataManager()
    {
        Initialize();
    }

    static SaveDataManager instance = new SaveDataManager();
    public static SaveDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaveDataManager();
            }

            return instance;
        }
    }
    #endregion

    /// <summary>
    /// A fixed file name under Unity's per-app persistent folder; SaveData.WriteFile creates the
    /// folder if needed.
    /// </summary>
    static string SaveDataPath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "config");
        }
    }

    void Initialize()
    {
        Load();

        // A fresh default carries an empty version, so the first launch also writes the file here.
        if (savedata.savedataVersion != SaveVersion)
        {
            savedata.savedataVersion = SaveVersion;
            Save();
        }
    }

    /// <summary>
    /// セーブ
    /// </summary>
    public void Save()
    {
        SaveData.Save(SaveDataPath, savedata, EncryptKey, EncryptIV);
    }

    /// <summary>
    /// ロード
    /// </summary>
    public void Load()
    {
        this.savedata = SaveData.Load(SaveDataPath, EncryptKey, EncryptIV);
    }

    public LocalizeSystem.Language LanguageSetting
    {
        // Enums are stored as ints, and an int with no matching member still casts without error.
        get { return (LocalizeSystem.Language)savedata.langageSetting; }
        // Each setter writes the whole file at once, so setting several values costs one save per
        // value.
        set { savedata.langageSetting = (int)value; Save(); }
    }

    public ShuffleButton.ButtonMode ShuffleButtonMode
    {
        get
        {
            return (ShuffleButton.ButtonMode)savedata.shuffleButtonMode;
        }
        set
        {
            savedata.shuffleButtonMode = (int)value;
            Save();
        }
    }

    public ReviewInfo ReviewInfo
    {
        get
        {
            return savedata.reviewInfo;
        }
        set
        {
            savedata.reviewInfo = value;
            Save();
        }
    }

    public string LastLaunchedVersion
    {
        get
        {
            return savedata.lastLaunchedVersion;
        }
        set
        {
            savedata.lastLaunchedVersion = value;
            Save();
        }
    }

    public bool AlreadyCallPermission
    {
        get
        {
            return savedata.alreadyCallPermission;
        }
        set
        {
            savedata.alreadyCallPermission = value;
            Save();
        }
    }
}
