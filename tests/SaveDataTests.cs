/*
 * Checks that the save data manager writes its config file encrypted under persistentDataPath,
 * reads it back on a new start, falls back to defaults when the file is damaged, and saves from
 * every setter. It also checks that LocalizeSystem switches texts, voices and the saved language
 * together. The constructor points UNITY_STANDIN_DATA at a temporary folder, which the tests reach
 * through Application.persistentDataPath, and Dispose restores it. Restart mimics an app launch by
 * building a new manager through reflection and installing it as the static instance, so each call
 * reads the file from disk again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Lang = LocalizeSystem.Language;

/// <summary>J06 Save data (and SaveDataTest), J07 Localisation (and LocalizeTest), in a temporary persistentDataPath.</summary>
public class SaveDataTests : IDisposable
{
    readonly string tmp = Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Read by the field initializer, before the constructor replaces the variable, so Dispose can
    /// put the earlier value back.
    /// </summary>
    readonly string oldData = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");

    public SaveDataTests()
    {
        World.Reset();
        Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", tmp);
    }

    public void Dispose()
    {
        World.Reset();
        Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", oldData);
        if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
    }

    /// <summary>
    /// The config file's path follows persistentDataPath, which the constructor's variable
    /// redirects into tmp.
    /// </summary>
    static string Config { get { return Path.Combine(Application.persistentDataPath, "config"); } }

    /// <summary>An app start: the manager is built anew (its static initialiser's work) and becomes the instance.</summary>
    static SaveDataManager Restart()
    {
        // The constructor is not public, so Activator is called with nonPublic set to true;
        // building the object is what loads or creates the file.
        var m = (SaveDataManager)Activator.CreateInstance(typeof(SaveDataManager), true);
        // Overwriting the private static instance field makes the new object the one the rest of
        // the code finds, as on a fresh launch.
        typeof(SaveDataManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, m);
        return m;
    }

    [Fact]
    public void FirstLaunchWritesTheEncryptedConfigAndASecondStartReadsTheSettingBack()
    {
        // Set before the first start, so the default language is taken from the system language.
        EngineHost.SystemLanguage = SystemLanguage.Japanese;
        var first = Restart();
        var bytes = File.ReadAllBytes(Config);
        // The plain field name must not appear anywhere in the bytes, so the file is not stored as
        // readable text.
        Assert.DoesNotContain("savedataVersion", Encoding.UTF8.GetString(bytes));
        // The file length is a whole number of 32-byte blocks.
        Assert.Equal(0, bytes.Length % 32);
        Assert.Equal("1.0.0", first.Get<SaveData>("savedata").savedataVersion);
        Assert.Equal(Lang.Japanese, first.LanguageSetting);

        var test = World.Make("SaveDataTest", Vector3.zero, typeof(SaveDataTest)).GetComponent<SaveDataTest>();
        test.languageSetting = Lang.English;
        test.SaveLanguageSetting();
        // Saving English must change the file's bytes compared with the first write.
        Assert.NotEqual(bytes, File.ReadAllBytes(Config));
        var second = Restart();
        Assert.Equal("1.0.0", second.Get<SaveData>("savedata").savedataVersion);
        // Clearing the component's field first proves that Load puts English back from disk rather
        // than leaving the old value in place.
        test.languageSetting = Lang.Unknown;
        test.Load();
        Assert.Equal(Lang.English, test.languageSetting);
    }

    /// <summary>
    /// Builds a label for key hello; the Text beside LocalizableText is what the assertions read,
    /// and passing active as false leaves the object asleep so a later activation can be checked.
    /// </summary>
    static LocalizableText Label(string name, bool active)
    {
        var go = World.Inactive(name, null, typeof(Text), typeof(LocalizableText));
        go.GetComponent<LocalizableText>().Set("key", "hello");
        go.SetActive(active);
        return go.GetComponent<LocalizableText>();
    }

    /// <summary>
    /// Shorthand for one language-to-string row of the table.
    /// </summary>
    static LocalizableTextObject.Data.TypeValue Value(Lang type, string value) { return new LocalizableTextObject.Data.TypeValue { Type = type, Value = value }; }

    [Fact]
    public void ChangingTheLanguageSavesItAndSwitchesEveryTextAndVoice()
    {
        Restart();
        var table = ScriptableObject.CreateInstance<LocalizableTextObject>();
        table.DataArray = new[] { new LocalizableTextObject.Data { Key = "hello",
            TypeValues = new[] { Value(Lang.Japanese, "こんにちは"), Value(Lang.English, "Hello"), Value(Lang.Chinese, "你好") } } };
        World.Make("ResourceLoader", Vector3.zero, typeof(ResourceLoader));
        var labels = new[] { Label("a", true), Label("b", true) };
        // Stays inactive through every language change and is checked at the end.
        var late = Label("late", false);
        var go = World.Inactive("LocalizeTest", null, typeof(AudioSource), typeof(LocalizableAudio), typeof(LocalizeTest));
        go.GetComponent<LocalizableAudio>().Set("fileName", "voice");
        var test = go.GetComponent<LocalizeTest>();
        test.localizableAudio = go.GetComponent<LocalizableAudio>();
        go.SetActive(true);
        var sys = World.Inactive("LocalizeSystem", null, typeof(LocalizeSystem));
        // The table and the folder prefix Localize are set while the system is inactive; the voice
        // paths checked below are built from that prefix, the language name and the clip name.
        sys.GetComponent<LocalizeSystem>().Set("textObject", table).Set("resourceDirPath", "Localize");
        sys.SetActive(true);
        // One frame lets the active labels pick up their text, and they start with the English
        // row.
        EngineHost.Step();
        Assert.All(labels, l => Assert.Equal("Hello", l.Text.text));

        // Each case pairs a button with the language it selects and the greeting in that row;
        // English comes last, which the late label's final check relies on.
        var cases = new[] { Tuple.Create<Action, Lang, string>(test.OnJapaneseButtonClick, Lang.Japanese, "こんにちは"),
            Tuple.Create<Action, Lang, string>(test.OnChineseButtonClick, Lang.Chinese, "你好"),
            Tuple.Create<Action, Lang, string>(test.OnEnglishButtonClick, Lang.English, "Hello") };
        foreach (var c in cases)
        {
            c.Item1();
            Assert.All(labels, l => Assert.Equal(c.Item3, l.Text.text));
            test.OnAudioButtonClick();
            // For the Chinese case, for example, the expected path is Localize/Chinese/voice.
            Assert.Equal("Localize/" + c.Item2 + "/voice", EngineHost.PlayedSounds.Last());
            // A freshly built manager reads the language from disk, so each click must already
            // have saved it.
            Assert.Equal(c.Item2, Restart().LanguageSetting);
        }
        // An inactive label is not updated while it sleeps.
        Assert.Equal("", late.Text.text);
        late.gameObject.SetActive(true);
        EngineHost.Step();
        // Once activated, it takes the current language after a frame, which is English after the
        // last case.
        Assert.Equal("Hello", late.Text.text);
    }

    [Fact]
    public void SystemLanguageGivesChineseJapaneseElseEnglishAndIsTheDefaultOfADamagedFile()
    {
        var map = new[] { SystemLanguage.Chinese, SystemLanguage.Japanese, SystemLanguage.French, SystemLanguage.English };
        // French has no row of its own and falls back to English, while Chinese and Japanese map
        // to themselves.
        Assert.Equal(new[] { Lang.Chinese, Lang.Japanese, Lang.English, Lang.English },
            map.Select(s => { EngineHost.SystemLanguage = s; return LocalizeSystem.GetSystemLanguage(); }).ToArray());

        // Saving English first gives a valid file to corrupt.
        Restart().LanguageSetting = Lang.English;
        var bytes = File.ReadAllBytes(Config);
        // XOR with any nonzero value changes the last byte, so the file no longer reads back as
        // the saved data.
        bytes[bytes.Length - 1] ^= 0x5a;
        File.WriteAllBytes(Config, bytes);
        EngineHost.SystemLanguage = SystemLanguage.Chinese;
        var m = Restart();
        // The damaged file is treated as absent: the language follows the system language, Chinese
        // rather than the saved English, and the shuffle mode, ReviewInfo and version take their
        // defaults.
        Assert.Equal(Lang.Chinese, m.LanguageSetting);
        Assert.Equal(ShuffleButton.ButtonMode.Both, m.ShuffleButtonMode);
        Assert.Null(m.ReviewInfo);
        Assert.Equal("1.0.0", m.Get<SaveData>("savedata").savedataVersion);
        // The next start still reports Chinese.
        Assert.Equal(Lang.Chinese, Restart().LanguageSetting);
    }

    [Fact]
    public void EachSetterSavesAtOnce()
    {
        var m = Restart();
        // Deleting the file before each setter proves that the setter alone wrote it, and a
        // freshly started manager then confirms the value survives a start.
        Action<Action, Func<SaveDataManager, bool>> check = (set, saved) =>
        {
            File.Delete(Config);
            set();
            Assert.True(File.Exists(Config));
            Assert.True(saved(Restart()));
        };
        check(() => m.LanguageSetting = Lang.Chinese, r => r.LanguageSetting == Lang.Chinese);
        check(() => m.ShuffleButtonMode = ShuffleButton.ButtonMode.Both, r => r.ShuffleButtonMode == ShuffleButton.ButtonMode.Both);
        // A ReviewInfo made from version 1.2 is expected to read back with a use count of 1.
        check(() => m.ReviewInfo = ReviewInfo.CreateFromVersion("1.2"), r => r.ReviewInfo.version == "1.2" && r.ReviewInfo.useCount == 1);
        check(() => m.LastLaunchedVersion = "1.2.3", r => r.LastLaunchedVersion == "1.2.3");
        // The last check also confirms that Chinese, set first, survives the saves made by later
        // setters.
        check(() => m.AlreadyCallPermission = true, r => r.AlreadyCallPermission && r.LanguageSetting == Lang.Chinese);
    }
}
