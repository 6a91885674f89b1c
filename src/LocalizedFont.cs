/*
 * Swaps a UI Text's font and size for the current language, keeping the authored font and size to
 * fall back on; Awake caches them and subscribes OnEnable to language changes, so the refresh runs
 * on enable and on every switch.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedFont : MonoBehaviour
{
	public LocalizedText.FontSizeOverride[] sizeOverrrides;
	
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
		text.font = LocalizationSetter.GetReplacementFont(originalFont);

		for (int i = 0; i < sizeOverrrides.Length; i++)
			if (sizeOverrrides[i].language == Localization.currentLanguage)
			{
				text.fontSize = sizeOverrrides[i].size;
				return;
			}
		
		text.fontSize = originalSize;
	}
}
