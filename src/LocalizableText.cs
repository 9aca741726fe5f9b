/*
 * Shows the text stored under its key in a sibling Text component and replaces it whenever the
 * localization system reports a language change.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  多言語テキスト
/// </summary>
public class LocalizableText : LocalizableBase
{
	//キー値
	[SerializeField]
	private string key;

	private Text _text;

	public Text Text
	{
		get 
		{
			if (_text == null)
			{
				_text = GetComponent<Text>();
			}

			return _text;
		}
	}

	public override void OnLanguageChanged(LocalizeSystem.Language language)
	{
		Text.text = LocalizeSystem.GetLocalizeText(key, language);
	}
}
