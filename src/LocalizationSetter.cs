/*
 * Picks the game's language from the device's system language and passes it to Localization, and
 * supplies per-language font swaps to the text components. Awake registers the scene's instance,
 * maps the system language through languageAssignments, then initializes Localization with the
 * result. The static methods reach that instance through Instance.
 */
using UnityEngine;

public class LocalizationSetter : MonoBehaviour
{
	[System.Serializable]
	public struct LanguageAssignments
	{
		public string comment;
		public SystemLanguage[] systemLanguages;
		public Localization.Languages assignedLanguage;
	}
	
	[System.Serializable]
	public struct FontReplacement
	{
		public Localization.Languages language;
		public Font font;
	}
	
	public Localization.Languages language;
	public LanguageAssignments[] languageAssignments;
	public FontReplacement[] fontReplacements;
	
	private static LocalizationSetter mInstance;
	/// <summary>
	/// Falls back to FindObjectOfType when Awake has not run yet, and stays null if no
	/// LocalizationSetter exists in the scene.
	/// </summary>
	private static LocalizationSetter Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = GameObject.FindObjectOfType<LocalizationSetter>();
			}
			return mInstance;
		}
	}
	
	private void Awake()
	{
		mInstance = this;
		
		DetermineLanguage();
		
		SetLanguage(language);
	}
	
	public static void DetermineLanguage()
	{
		SystemLanguage language = Application.systemLanguage;
		
		Debug.Log(string.Format("Set system language: {0}", language));
		
		// Every assignment is checked, and the break only leaves the inner loop, so if two entries
		// list the same system language the later one wins; with no match, language keeps its
		// inspector value.
		for (int i = 0; i < Instance.languageAssignments.Length; i++)
		{
			// language assignment
			for (int j = 0; j < Instance.languageAssignments[i].systemLanguages.Length; j++)
			{
				if (Instance.languageAssignments[i].systemLanguages[j] == language)
				{
					Debug.Log(string.Format("Setting language override: {0}", Instance.languageAssignments[i].assignedLanguage));
					Instance.language = Instance.languageAssignments[i].assignedLanguage;
					break;
				}
			}
		}
	}
	
	public static void SetLanguage(Localization.Languages language)
	{
		Instance.language = language;

		Localization.InitializeLanguage(language);
	}
	
	public static Font GetReplacementFont(Font originalFont)
	{
		// Syncs the stored language first, so the lookup uses Localization's current language even
		// if it changed without SetLanguage.
		Instance.language = Localization.currentLanguage;
		
		if (Instance.fontReplacements != null && Instance.fontReplacements.Length > 0)
		{
			for (int i = 0; i < Instance.fontReplacements.Length; i++)
			{
				// The first entry for the language wins; with no entry, the caller's original font
				// is returned.
				if (Instance.fontReplacements[i].language == Instance.language)
				{
					return Instance.fontReplacements[i].font;
				}
			}
		}
		
		return originalFont;
	}
	
	public void SetNextLanguage()
	{
		System.Array values = System.Enum.GetValues(typeof(Localization.Languages));
		
		int index = 0;
		Localization.Languages[] valueArray = new Localization.Languages[values.Length];
		
		foreach (var val in values)
		{
			valueArray[index] = (Localization.Languages)val;
			index++;
		}
		
		index = 0;
		for (int i = 0; i < valueArray.Length; i++)
		{
			if (valueArray[i] == Instance.language)
			{
				index = i;
				break;
			}
		}
		
		// Wraps past the last enum value. Example with three values and the current one at index
		// 2: 2 + 1 >= 3, so index becomes 0. If the current language isn't found, index stays 0
		// and the second value is chosen.
		if (index + 1 >= valueArray.Length)
		{
			index = 0;
		}
		else
		{
			index++;
		}
		
		SetLanguage(valueArray[index]);
	}
}
