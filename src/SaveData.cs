/*
 * Persists the settings record as encrypted JSON: Save serializes it with LitJson, encrypts it
 * with Rijndael in CBC mode and writes the bytes over the file, while Load reads, decrypts and
 * deserializes in reverse. Every call takes the key and IV strings from the caller. On load, a
 * missing file or a cipher failure yields GetDefault instead of an exception. The fields stay
 * public because LitJson maps public fields by name.
 */
using System.Security.Cryptography;
using System.IO;
using System.Text;
using LitJson;

public class SaveData
{
    public string savedataVersion;
    public int langageSetting;
    public int shuffleButtonMode;

    public ReviewInfo reviewInfo;

    public string lastLaunchedVersion;
    
    //パーミッションが求められた
    public bool alreadyCallPermission;

    public SaveData()
    {
    }

    /// <summary>
    /// 念のため、読めなかった時のdefaultも定義しておく.
    /// </summary>
    public static SaveData GetDefault()
    {
        // reviewInfo and lastLaunchedVersion stay null here, and the empty version makes
        // SaveDataManager treat the data as outdated and save it once.
        var savedata = new SaveData();
        savedata.savedataVersion = string.Empty;
        savedata.langageSetting = (int)LocalizeSystem.GetSystemLanguage();
        savedata.shuffleButtonMode = (int)ShuffleButton.ButtonMode.Both;
        savedata.alreadyCallPermission = false;

        return savedata;
    }

    #region 暗号化、復号化
    /// <summary>
    /// Only CryptographicException is caught, so an IO failure while writing reaches the caller.
    /// </summary>
    public static void Save(string filePath, SaveData savedata, string key, string iv)
    {
        string serialized = Serialize(savedata);
        UnityEngine.Debug.Log("Save : " + filePath + ", " + serialized);

        try
        {
            byte[] encrypted = Encrypt(serialized, key, iv);
            WriteFile(filePath, encrypted);
        }
        catch (CryptographicException ex)
        {
            UnityEngine.Debug.LogError(ex.Message);
        }
    }

    public static SaveData Load(string filePath, string key, string iv)
    {
        // A first launch has no file yet and gets defaults without touching the disk.
        if (!File.Exists(filePath))
        {
            return GetDefault();
        }

        byte[] encrypted = ReadFile(filePath);
        // A wrong key, wrong IV or damaged file falls back to defaults, but a read error or
        // malformed JSON still throws, because only CryptographicException is caught.
        try
        {
            string decrypted = Decrypt(encrypted, key, iv);
            UnityEngine.Debug.Log("Load : " + filePath + ", " + decrypted);
            return Deserialize(decrypted);
        }
        catch (CryptographicException ex)
        {
            UnityEngine.Debug.LogError(ex.Message);
            return GetDefault();
        }
    }

    static string Serialize(SaveData savedata)
    {
        return JsonMapper.ToJson(savedata);
    }

    static SaveData Deserialize(string serialized)
    {
        return JsonMapper.ToObject<SaveData>(serialized);
    }

    static byte[] Encrypt(string serialized, string key, string iv)
    {
        SymmetricAlgorithm aes = CreateAlgorithm(key, iv);
        byte[] encryptData = Encoding.UTF8.GetBytes(serialized);
        using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
        {
            return encryptor.TransformFinalBlock(encryptData, 0, encryptData.Length);
        }
    }

    static string Decrypt(byte[] encrypted, string key, string iv)
    {
        SymmetricAlgorithm aes = CreateAlgorithm(key, iv);
        using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
        {
            byte[] rawText = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
            return Encoding.UTF8.GetString(rawText);
        }
    }

    /// <summary>
    /// The sizes are set before Key and IV because changing BlockSize or KeySize discards a key or
    /// IV already assigned. Both strings must encode to exactly 32 UTF-8 bytes to fit the 256-bit
    /// sizes.
    /// </summary>
    static SymmetricAlgorithm CreateAlgorithm(string key, string iv)
    {
        var aes = new RijndaelManaged();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.BlockSize = 256;
        aes.KeySize = 256;
        aes.Key = Encoding.UTF8.GetBytes(key);
        aes.IV = Encoding.UTF8.GetBytes(iv);

        return aes;
    }

    // XOR暗号化・複合化
    static byte[] XORCrypt(byte[] target, byte[] password)
    {
        // Each byte is XORed with the password byte at the same position modulo the password
        // length, so a 5-byte target with a 2-byte password uses password bytes 0,1,0,1,0.
        // Applying it twice restores the input, and the password must be non-empty.
        byte[] cryptedBytes = new byte[target.Length];

        int j = 0;
        for (int i = 0; i < target.Length; i++)
        {
            cryptedBytes[i] = (byte)(target[i] ^ password[j]);
            j = (j + 1) % password.Length;
        }

        return cryptedBytes;
    }
    #endregion

    static void WriteFile(string filePath, byte[] data)
    {
        // CreateDirectory does nothing when the folder exists, and FileStream cannot create
        // missing folders.
        string dname = Path.GetDirectoryName(filePath);
        Directory.CreateDirectory(dname);

        // FileMode.Create truncates any existing file, so a shorter save leaves no old bytes
        // behind.
        using (var stream = new FileStream(filePath, FileMode.Create))
        {
            stream.Write(data, 0, data.Length);
        }
    }

    static byte[] ReadFile(string filePath)
    {
        using (var stream = new FileStream(filePath, FileMode.Open))
        {
            var result = new byte[stream.Length];
            stream.Read(result, 0, (int)stream.Length);
            return result;
        }
    }
}
