using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The game's texts by key, from Resources/Localization/Texts.json ({"language code": {"key": "text"}}). The current
/// language is the device's when the file has texts for it, else English; a key missing from it falls back to the
/// English text, and then to the key itself.
/// </summary>
public class LocalizationManager
{
	const string PreviousLanguageKey = "PreviousLanguage";
	const string DefaultLanguage = "en";
	/// <summary>The languages the game knows: the code used in the texts file and the name sent to the server.</summary>
	static readonly Dictionary<SystemLanguage, string> LanguageCodes = new Dictionary<SystemLanguage, string>
	{
		{ SystemLanguage.English, "en" }, { SystemLanguage.French, "fr" }, { SystemLanguage.German, "de" }, { SystemLanguage.Japanese, "ja" },
		{ SystemLanguage.Korean, "ko" }, { SystemLanguage.Russian, "ru" }, { SystemLanguage.Spanish, "es" }, { SystemLanguage.Turkish, "tr" },
	};

	static LocalizationManager instance;
	readonly SystemLanguage language;
	readonly Dictionary<string, object> texts;
	readonly Dictionary<string, object> defaultTexts;

	public static LocalizationManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LocalizationManager();
			}
			return instance;
		}
	}

	LocalizationManager()
	{
		Dictionary<string, object> all = Json.Deserialize(Resources.Load<TextAsset>("Localization/Texts").text) as Dictionary<string, object>;
		defaultTexts = all[DefaultLanguage] as Dictionary<string, object>;
		language = LanguageCodes.ContainsKey(Application.systemLanguage) && all.ContainsKey(LanguageCodes[Application.systemLanguage]) ? Application.systemLanguage : SystemLanguage.English;
		texts = all[LanguageCodes[language]] as Dictionary<string, object>;
	}

	public string GetText(string key)
	{
		object text;
		if (key != null && (texts.TryGetValue(key, out text) || defaultTexts.TryGetValue(key, out text)))
		{
			return text as string;
		}
		return key;
	}

	/// <summary>
	/// The two-letter code of the current language, e.g. "en", "ja".
	/// </summary>
	public string GetCurrentLanguage()
	{
		return LanguageCodes[language];
	}

	/// <summary>
	/// The current language's name as the server and the art skins know it, e.g. "English".
	/// </summary>
	public string GetServerLanguage()
	{
		return language.ToString();
	}

	/// <summary>
	/// The language differs from the one the game info was last downloaded in.
	/// </summary>
	public bool IsLanguageChanged()
	{
		return PlayerPrefs.GetString(PreviousLanguageKey) != GetCurrentLanguage();
	}

	/// <summary>
	/// Records the current language as the one the game info is downloaded in.
	/// </summary>
	public void ChangePreviousLanguage()
	{
		PlayerPrefs.SetString(PreviousLanguageKey, GetCurrentLanguage());
	}
}
