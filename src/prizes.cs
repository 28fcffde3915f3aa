using UnityEngine;

public static class Prizes
{
    /// <summary>
    /// If the remote key is missing, the flag falls back to true; it stays true until
    /// LoadRemoteValue runs.
    /// </summary>
    private const string AVAILABLE_ON_ANY_DATE_REMOTE_STRING = "PRIZES_AVAILABLE_ON_ANY_DATE";
    private static bool AVAILABLE_ON_ANY_DATE_DEFAULT_VALUE = true;
    private static bool AVAILABLE_ON_ANY_DATE_REMOTE_VALUE = AVAILABLE_ON_ANY_DATE_DEFAULT_VALUE;

    //REMOTE SETTINGS
    public static void LoadRemoteValue()
    {
        AVAILABLE_ON_ANY_DATE_REMOTE_VALUE = RemoteSettings.GetBool(
            AVAILABLE_ON_ANY_DATE_REMOTE_STRING, AVAILABLE_ON_ANY_DATE_DEFAULT_VALUE);

        Debug.Log("--PRIZES AVAILABLE_ON_ANY_DATE_REMOTE_VALUE: " + AVAILABLE_ON_ANY_DATE_REMOTE_VALUE);
    }

    public static bool AvailableOnAnyDate()
    {
        return AVAILABLE_ON_ANY_DATE_REMOTE_VALUE;
    }

    //LOAD PRIZES, NORMALLY CALLED ON A 'NEW DAY'
    public static void LoadTrophies(System.DateTime date)
    {
        // The key is the date formatted as two-digit year, month and day; a date with nothing
        // stored reads as 0.
        int playerProgress = PlayerPrefs.GetInt(date.ToString("yyMMdd"), 0);

        // The progress value sets how many of bb, sb, gb and fb, in that order, become 2; for
        // example, 2 sets bb and sb to 2 and the rest to 0. Values outside 0 to 4 match no case
        // and leave all four keys unchanged, but Save still runs.
        switch (playerProgress)
        {
            //no trophies obtained
            case 0:
                PlayerPrefs.SetInt("bb", 0);
                PlayerPrefs.SetInt("sb", 0);
                PlayerPrefs.SetInt("gb", 0);
                PlayerPrefs.SetInt("fb", 0);
                break;
            //bronze trophy
            case 1:
                PlayerPrefs.SetInt("bb", 2);
                PlayerPrefs.SetInt("sb", 0);
                PlayerPrefs.SetInt("gb", 0);
                PlayerPrefs.SetInt("fb", 0);
                break;
            //silver trophy
            case 2:
                PlayerPrefs.SetInt("bb", 2);
                PlayerPrefs.SetInt("sb", 2);
                PlayerPrefs.SetInt("gb", 0);
                PlayerPrefs.SetInt("fb", 0);
                break;
            //gold trophy
            case 3:
                PlayerPrefs.SetInt("bb", 2);
                PlayerPrefs.SetInt("sb", 2);
                PlayerPrefs.SetInt("gb", 2);
                PlayerPrefs.SetInt("fb", 0);
                break;
            //bonus trophy
            case 4:
                PlayerPrefs.SetInt("bb", 2);
                PlayerPrefs.SetInt("sb", 2);
                PlayerPrefs.SetInt("gb", 2);
                PlayerPrefs.SetInt("fb", 2);
                break;
        }

        PlayerPrefs.Save();
    }
}
