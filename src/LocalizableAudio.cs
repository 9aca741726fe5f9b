/*
 * Holds the AudioClip of the current language: at each change the clip named fileName is loaded
 * from that language's folder, e.g. "<resource dir>/English/<fileName>".
 */
using UnityEngine;

/// <summary>
///  多言語音声
/// </summary>
public class LocalizableAudio : LocalizableBase
{
    //ファイル名
    [SerializeField]
    private string fileName;

    //ディレクトリ（空ならLocalizeSystemのリソースディレクトリ）
    [SerializeField]
    private string customDirPath;

    public AudioClip clip { get; private set; }

    public override void OnLanguageChanged(LocalizeSystem.Language language)
    {
        string path = LocalizeSystem.BuildResourcePath(language + "/" + fileName, customDirPath);
        LocalizeSystem.LoadResource<AudioClip>(path, (_path, _clip) => clip = _clip);
    }
}
