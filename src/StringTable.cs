/*
 * Wraps I2 Localization: looks up term translations, falling back to the term itself, and gets or
 * sets the current language code.
 */
using UnityEngine;
using I2.Loc;

public static class StringTable
{
	public static string GetString(string term){
		string text = null;
		if(LocalizationManager.TryGetTermTranslation(term, out text, false)){
			
		}else{
			// With no translation, the key itself is shown, e.g. "UI/BUY_FAIL_TITLE" verbatim.
			text = term;
		}
		
		return text;
	}
	
	internal static void SetLanguage (string languageCode)
	{
		LocalizationManager.CurrentLanguageCode = languageCode;
	}
	
	public static string Localise(this string me){
		return StringTable.GetString(me);
	}
	
	internal static string GetLanguageCode ()
	{
		return LocalizationManager.CurrentLanguageCode;
	}
	
}
