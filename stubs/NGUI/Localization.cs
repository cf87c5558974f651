// Stand-in for the NGUI plug-in: the language in use and the languages known (a host may set both).
public static class Localization
{
    public static string[] knownLanguages;

    private static string s_language;

    // The language set last, else the first known one.
    public static string language
    {
        get
        {
            if (s_language == null && knownLanguages != null && knownLanguages.Length > 0)
            {
                return knownLanguages[0];
            }
            return s_language;
        }
        set
        {
            s_language = value;
        }
    }
}
