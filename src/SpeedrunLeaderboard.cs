/*
 * Decides whether the built-in speedrun leaderboard is switched on, and routes scores and
 * leaderboard views to a per-day leaderboard ID. Activation combines a static master switch, a
 * remote-config flag read in by LoadRemoteValue, and a PlayerPrefs entry. An event-day string is
 * looked up in EVENTS_DAYS, and its position picks the ID at the same index in the iOS or Android
 * array, so those three arrays must keep the same length and order.
 */
using UnityEngine;
using System.Linq;

public static class SpeedrunLeaderboard
{
    /// <summary>
    /// Master switch: when false, IsEnabled returns false whatever the remote flag or the stored
    /// preference says.
    /// </summary>
    private static bool IS_ENABLED = true;

    private const string prefsLeaderboard = "SpeedrunLeaderboard";

    private const bool DEFAULT_BUILTIN_LEADERBOARD_VALUE = false;

    //Remote config
    private static bool BUILTIN_LEADERBOARD_REMOTE_VALUE = false;
    private const string BUILTIN_LEADERBOARD_REMOTE_STRING = "BUILTIN_LEADERBOARD_ACTIVE";

    /// <summary>
    /// Entries use the yyMMdd form that DoesCurrentDayHaveLeaderboard formats the last clicked day
    /// into, so lookups only match strings in that exact form.
    /// </summary>
    readonly static string[] EVENTS_DAYS = { "190211", "190212", "190213", "190214", "190215", "190216", "190217" };
    //Android
    static string[] ANDROID_DAY_ID = { "YOUR_ANDROID_LEADERBOARD_ID_1",
                                      "YOUR_ANDROID_LEADERBOARD_ID_2",
                                      "YOUR_ANDROID_LEADERBOARD_ID_3",
                                      "YOUR_ANDROID_LEADERBOARD_ID_4",
                                      "YOUR_ANDROID_LEADERBOARD_ID_5",
                                      "YOUR_ANDROID_LEADERBOARD_ID_6",
                                      "YOUR_ANDROID_LEADERBOARD_ID_7"};
    //iOS
    static string[] IOS_DAY_ID = {  "Leaderboard_11.02.19",
                                    "Leaderboard_12.02.19",
                                    "Leaderboard_13.02.19",
                                    "Leaderboard_14.02.19",
                                    "Leaderboard_15.02.19",
                                    "Leaderboard_16.02.19",
                                    "Leaderboard_17.02.19"};

    public static bool IsEnabled()
    {
        return IS_ENABLED && (BUILTIN_LEADERBOARD_REMOTE_VALUE || IsPrefsActive());
    }

    public static bool IsPrefsActive()
    {
        // Only the exact ENABLED value counts; a missing key yields the DEFAULT value, which is
        // compared the same way.
        return GetLeaderboardPrefs().Equals(Enums.GetInt(Enums.Value.ENABLED));
    }

    public static bool HaveLeaderboardPrefs()
    {
        return PlayerPrefs.HasKey(prefsLeaderboard);
    }

    public static void SetLeaderboardPrefs(bool activate)
    {
        PlayerPrefs.SetInt(prefsLeaderboard, activate ? Enums.GetInt(Enums.Value.ENABLED) : Enums.GetInt(Enums.Value.DISABLED));
    }

    public static float GetLeaderboardPrefs()
    {
        // The value is stored as an int but returned widened to float; the DEFAULT value comes
        // back when the key is absent.
        return PlayerPrefs.GetInt(prefsLeaderboard, Enums.GetInt(Enums.Value.DEFAULT));
    }

    public static void DeleteLeaderboardPrefs()
    {
        // Nothing is deleted or saved when the key is missing.
        if(!HaveLeaderboardPrefs())
        {
            return;
        }

        PlayerPrefs.DeleteKey(prefsLeaderboard);
        // Save writes the deletion out at once rather than leaving it to Unity's own save on quit.
        PlayerPrefs.Save();
    }

    //
    // GAME SERVICES FROM NOW ON
    //

    public static bool IsSignIn()
    {
        return GameServices.IsPlayerSignedIn();
    }

    public static void SignIn()
    {
        GameServices.GooglePlayServicesUserSignIn();
    }

    private static void ProcessAuthentication(bool success)
    {
        if (success == true)
        {
            Debug.Log("Authenticated, checking achievements");
        }
        else
        {
            Debug.Log("Failed to authenticate");
        }
    }

    //Send your score to the leaderboard corresponding to dateString
    public static void SubmitScore(string dateString, long _score)
    {
        // Sign-in is only requested here; the submission below goes ahead in the same call without
        // waiting for its outcome.
        if (!IsSignIn())
        {
            // authenticate user:
            Debug.Log("Local user not yet authenticated, authenticating now...");
            SignIn();
        }

        // submit score:
        string leaderboardIDToSubmit = GetLeaderboardID(dateString);
        // The score is scaled by 1000 before sending; a score of 42 is submitted as 42000.
        long score2 = _score * 1000;

        GameServices.SubmitScore(leaderboardIDToSubmit, score2);
    }

    //Show the leaderboard corresponding to the first event
    public static void ShowLeaderboard()
    {
        string defaultDateString = GetDefaultDateString();

        ShowLeaderboard(defaultDateString);
    }

    public static void ShowLeaderboard(string dateString)
    {
        if (!IsSignIn())
        {
            // authenticate user:
            Debug.Log("Local user not yet authenticated, authenticating now...");
            SignIn();
        }

        // Show Leaderboard
        string leaderboardIDToShow = GetLeaderboardID(dateString);

        GameServices.ShowLeaderboardAllTimePublic(leaderboardIDToShow);
    }

    //Return first eventday string or nothing if none
    static string GetDefaultDateString()
    {
        // Guards index 0, so an empty event list yields an empty string, which GetLeaderboardID
        // then maps to an empty ID.
        if(EVENTS_DAYS.Length > 0)
        {
            return EVENTS_DAYS[0];
        }

        return string.Empty;
    }

    //Check if the dateString given match any of the dategstring given during the events.
    public static bool IsDayEvent(string dateString)
    {
        return EVENTS_DAYS.Contains(dateString);
    }

    static int GetDayEventIndex(string dateString)
    {
        if(!IsDayEvent(dateString))
        {
            return -1;
        }

        // IndexOf returns the first match, so a duplicated day would always map to its earliest
        // leaderboard ID.
        return System.Array.IndexOf(EVENTS_DAYS, dateString);
    }

    //Return leaderboardID given dateString
    public static string GetLeaderboardID(string dateString)
    {
        int index = GetDayEventIndex(dateString);
        if(index < 0)
        {
            return string.Empty;
        }

        // Any platform other than iPhone, including the editor, uses the Android IDs; the second
        // event day, for example, returns the second entry of the chosen array.
        return (Application.platform == RuntimePlatform.IPhonePlayer ? IOS_DAY_ID : ANDROID_DAY_ID)[index];
    }

    public static bool DoesCurrentDayHaveLeaderboard()
    {
        if(!IsEnabled())
        {
            return false;
        }

        // The last clicked day, not the current date, decides whether a leaderboard exists.
        string lastClickDayString = Globals.lastClickedDay.ToString("yyMMdd");

        return IsDayEvent(lastClickDayString);
    }

    public static void LoadRemoteValue()
    {
        // Falls back to false when the remote key is absent.
        BUILTIN_LEADERBOARD_REMOTE_VALUE = RemoteSettings.GetBool(BUILTIN_LEADERBOARD_REMOTE_STRING, DEFAULT_BUILTIN_LEADERBOARD_VALUE);
    }
}
