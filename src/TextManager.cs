using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of one language, read from Resources/Texts/&lt;language&gt; (a flat JSON object of key →
/// text). Language codes are the system language names; a key the file lacks comes back as the key.
/// </summary>
public class TextManager
{
	public static string[] languages = { "English", "Swedish", "German" };
	public static string[] languageNames = { "English", "Svenska", "Deutsch" };

	private static TextManager _instance;
	private Dictionary<string, object> _texts;

	public string language { get; private set; }

	/// <summary>
	/// The first call loads the first language, so texts are there before any language is picked.
	/// </summary>
	public static TextManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new TextManager();
			_instance.LoadLanguage(languages[0]);
		}
		return _instance;
	}

	/// <summary>
	/// An unknown or empty language loads the first language instead.
	/// </summary>
	public void LoadLanguage(string lang)
	{
		if (Array.IndexOf(languages, lang) < 0)
		{
			lang = languages[0];
		}

		TextAsset textAsset = (TextAsset)Resources.Load("Texts/" + lang, typeof(TextAsset));
		_texts = MiniJsonExtensions.dictionaryFromJson(textAsset.text);
		Resources.UnloadAsset(textAsset);
		language = lang;
	}

	public string GetText(string key)
	{
		object text;
		if (_texts.TryGetValue(key, out text))
		{
			return (string)text;
		}
		return key;
	}
}
