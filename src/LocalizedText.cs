/*
 * Fills a UI Text with the string for a localization key, optionally upper- or lower-cased, then
 * applies the language's replacement font and size override. Awake caches the authored font and
 * size, and OnEnable runs both when enabled and on every language change through the subscribed
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
	public enum TextOperation
	{
		None,
		ToUpper,
		ToLower,
	}
	
	[System.Serializable]
	public struct FontSizeOverride
	{
		public Localization.Languages language;
		public int size;
	}
	
	public Localization.Keys localizationKey;
	public TextOperation textOperation;
	public FontSizeOverride[] sizeOverrrides;
	
	private Text text;
	private Font originalFont;
	private int originalSize;
	
	private void Awake()
	{
		Localization.OnLanguageChanged += OnEnable;
		
		text = GetComponent<Text>();
		originalFont = text.font;
		originalSize = text.fontSize;
	}
	
	private void OnDestroy()
	{
		Localization.OnLanguageChanged -= OnEnable;
	}
	
	private void OnEnable()
	{
		string localizedString = Localization.GetString (localizationKey);
		
		// On a missing string the method returns before touching the component, so text, font and
		// size all keep their previous values.
		if (string.IsNullOrEmpty(localizedString))
		{
			Debug.LogWarning("Null localization key", this);
			return;
		}
		
		switch (textOperation)
		{
			case TextOperation.ToLower:
				localizedString = localizedString.ToLower();
				break;

			case TextOperation.ToUpper:
				localizedString = localizedString.ToUpper();
				break;
		}
		
		text.text = localizedString;
		text.font = LocalizationSetter.GetReplacementFont(originalFont);
		
		// The first override matching the current language sets the size; otherwise the authored
		// size is restored.
		for (int i = 0; i < sizeOverrrides.Length; i++)
			if (sizeOverrrides[i].language == Localization.currentLanguage)
			{
				text.fontSize = sizeOverrrides[i].size;
				return;
			}
		
		text.fontSize = originalSize;
	}
}
