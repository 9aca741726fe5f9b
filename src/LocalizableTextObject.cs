/*
 * Asset table that maps each key to its text in several languages; a lookup walks the table in
 * order and returns null when the key, its language list or the language is missing.
 */
using UnityEngine;
using System.Linq;

public class LocalizableTextObject : ScriptableObject
{
	//オブジェクトの名前
	public string ObjectName;
	public Data[] DataArray;

	//テキストを取得
	public string GetLocalizeText(string key, LocalizeSystem.Language language)
	{
		// With duplicate keys, only the first entry is ever read.
		var data = DataArray.FirstOrDefault(x => x.Key == key);
		if (data == null || data.TypeValues == null)
		{
			return null;
		}

		var typeValue = data.TypeValues.FirstOrDefault(x => x.Type == language);
		if (typeValue == null)
		{
			return null;
		}

		return typeValue.Value;
	}

	[System.Serializable]
	public class Data
	{
		//キー値
		public string Key;

		public TypeValue[] TypeValues;

		/// <summary>
		/// 言語の型
		/// </summary>
		[System.Serializable]
		public class TypeValue
		{
			//言語の型
			public LocalizeSystem.Language Type;
			//キーに対応するテキスト
			public string Value;
		}
	}


}
