// The numbers matter: CONFIG_OF_DEFAULT_LANGUAGE holds the one forceSetLan takes.
public enum ELanguage
{
	EN = 0,
	AR = 1
}
