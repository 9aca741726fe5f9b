/*
 * Keeps the player's chosen language on a scene object that is reached through static members. The
 * choice is saved through SaveDataManager, and each change is pushed to every LocalizableBase in
 * the scene. Text lookups go to a LocalizableTextObject table and resource loads go to
 * ResourceLoader. When no instance exists, static getters fall back to Unknown or null and setters
 * do nothing.
 */
using UnityEngine;
using System.IO;
using System;

/// <summary>
///  多言語システム
/// </summary>
public class LocalizeSystem : MonoBehaviour
{
	public enum Language
	{
		Unknown = 0,
		Japanese = 1,
		English = 2,
		Chinese = 3,
	}

	// リソースディレクトリパス
	[SerializeField]
	private string resourceDirPath;

	//現在の言語
	[SerializeField]
	private Language currentLanguage = Language.Japanese;

	//テキストオブジェクト
	[SerializeField]
	private LocalizableTextObject textObject;

	private static LocalizeSystem s_instanse;

	//初期化
	void Awake ()
	{
		// Registered before the setting is loaded, because the load goes through the static
		// setter, which does nothing without an instance.
		s_instanse = this;

		// Goes through CurrentLanguage, so startup also writes the value back and notifies every
		// text; the serialized default is overwritten.
		LoadLanguageSetting();
	}

	void OnDestroy()
	{
		s_instanse = null;
	}

	//言語設定
	void SetCurrentLanguage(Language language)
	{
		currentLanguage = language;

		SaveLanguageSetting();

		//言語が変わったことを通知します
		SendLanguageChange();
	}

	//クラスを持つオブジェクトに言語が変化したことを通知します
	void SendLanguageChange()
	{
		// FindObjectsOfType does not return inactive objects, so those keep their old text through
		// this broadcast.
		LocalizableBase[] localizables = FindObjectsOfType<LocalizableBase>();
		foreach(var localizable in localizables)
		{
			localizable.OnLanguageChanged(CurrentLanguage);
		}
	}

	//言語設定を保存
	void SaveLanguageSetting()
	{
		SaveDataManager.Instance.LanguageSetting = CurrentLanguage;
	}

	//言語設定を読み込み
	void LoadLanguageSetting()
	{
		CurrentLanguage = SaveDataManager.Instance.LanguageSetting;
	}

	private static LocalizeSystem Instanse
	{
		get
		{
			if (s_instanse == null)
			{
				// Falls back to a scene search when accessed before Awake or after the registered
				// instance was destroyed.
				s_instanse = FindObjectOfType<LocalizeSystem>();
			}
			return s_instanse;
		}
	}

	//現在の言語設定
	public static Language CurrentLanguage
	{
		get
		{
			return Instanse != null ? Instanse.currentLanguage : Language.Unknown;

		}
		set
		{
			if( Instanse != null )
			{
				Instanse.SetCurrentLanguage(value);
			}
		}
	}

	// リソースディレクトリパス
	public static string ResourceDirPath
	{
		get
		{
			return Instanse != null ? Instanse.resourceDirPath : null;
		}
		set
		{
			if( Instanse != null )
			{
				Instanse.resourceDirPath = value;
			}
		}
	}

	//選択された言語でキーに対応したテキストを読んできます
	public static string GetLocalizeText(string key, Language language)
	{
		return Instanse != null ? Instanse.textObject.GetLocalizeText(key, language) : null;
	}

	/// <summary>
	/// リソースパスを構築
	/// </summary>
	/// <param name="fileName">ファイル名</param>
	/// <param name="customDirPath">自作のリソースパス</param>
	/// <returns />
	public static string BuildResourcePath(string fileName, string customDirPath)
	{
		// A null or empty custom directory selects the serialized default directory.
		var dirPath = string.IsNullOrEmpty(customDirPath) ? ResourceDirPath : customDirPath;
		return Path.Combine(dirPath, fileName);
	}

	/// <summary>
	/// リソースロード
	/// </summary>
	/// <param name="path">ファイル名</param>
	/// <param name="onLoad">ロード終了後に呼ばれる処理</param>
	/// <param name="condition">リソースを条件で絞り込む</param>
	public static void LoadResource<T>(string path, Action<string, T> onLoad, Func<T, bool> condition = null) where T : UnityEngine.Object
	{
		ResourceLoader.Load(path, onLoad, condition);
	}

	/// <summary>
	/// 現在の機種から表示する言語を設定
	/// </summary>
	public static Language GetSystemLanguage()
	{
		var language = Application.systemLanguage;

		switch( language )
		{
		case SystemLanguage.Chinese:
			return Language.Chinese;

		case SystemLanguage.Japanese:
			return Language.Japanese;

		default:
			break;
		}

		// Every system language other than Chinese and Japanese maps to English.
		return Language.English;
	}
}
