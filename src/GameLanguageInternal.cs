/*
 * Sets AppConfig.Language from the device language, or from a number through forceSetLan.
 * getLanShort turns a language into its two-letter file code, and every language but AR maps to
 * "en".
 */
using UnityEngine;

public class GameLanguageInternal
{
	public static readonly GameLanguageInternal Instance = new GameLanguageInternal();

	// Arabic systems get AR, all others EN.
	public void init()
	{
		AppConfig.Language = getSystemLanguage() == SystemLanguage.Arabic ? ELanguage.AR : ELanguage.EN;
	}

	public void forceSetLan(int lan)
	{
		AppConfig.Language = (ELanguage)lan;
	}

	public SystemLanguage getSystemLanguage()
	{
		return Application.systemLanguage;
	}

	// The {0} in config_extend_{0}.ini.
	public string getLanShort(ELanguage lan)
	{
		return lan == ELanguage.AR ? "ar" : "en";
	}
}
