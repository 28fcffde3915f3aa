using UnityEngine;

/// <summary>
/// The language the texts are shown in. It lasts for the session; a change is announced so that
/// each LanguageModify can fit its text to it.
/// </summary>
public static class Languages
{
    public enum Language
    {
        ENGLISH,
        SPANISH,
        CHINESE,
        RUSSIAN,
        GERMAN,
        FRENCH,
        PORTUGUESE
    }

    private static Language currentLanguage = Language.ENGLISH;

    public delegate void OnLanguageChange(Language newLanguage);
    public static event OnLanguageChange onLanguageChange;

    public static Language GetCurrentLanguage()
    {
        return currentLanguage;
    }

    public static void ChangeLanguage(Language newLanguage)
    {
        currentLanguage = newLanguage;
        Debug.Log("NEW LANGUAGE: " + currentLanguage);

        if (onLanguageChange != null) onLanguageChange(currentLanguage);
    }
}
