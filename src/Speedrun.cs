/*
 * Stores speedrun data in PlayerPrefs and formats times in seconds as text. It keeps a current
 * time and a record for each day, under keys built from a two-digit year, month and day plus a
 * suffix, along with an unlock flag and a debug mode. The Set methods only write values, while the
 * Delete methods also save.
 */
using UnityEngine;
using System;

public static class Speedrun
{
    public const string prefsCurrentTimeSufix = "currenttime";
    public const string prefsRecordSufix = "time";
    public const string unlockStr = "SpeedrunUnlocked";
    public const string restoreStr = "SpeedrunRestoreTime";

    #region TimeMethods
    private static string GetCurrentTimeKey(DateTime date)
    {
        // The two suffixes differ, so a day's current time and record use separate keys.
        return date.ToString("yyMMdd") + prefsCurrentTimeSufix;
    }

    public static bool HaveCurrentTime(DateTime date)
    {
        return PlayerPrefs.HasKey(GetCurrentTimeKey(date));
    }

    public static void SetCurrentTime(DateTime date, float newCurrentTime)
    {
        PlayerPrefs.SetFloat(GetCurrentTimeKey(date), newCurrentTime);
    }

    public static float GetCurrentTime(DateTime date)
    {
        // A missing current time reads as 0.
        return PlayerPrefs.GetFloat(GetCurrentTimeKey(date), 0);
    }

    public static void DeleteCurrentTime(DateTime date)
    {
        if (!HaveCurrentTime(date))
            return;

        PlayerPrefs.DeleteKey(GetCurrentTimeKey(date));
        // Saves at once so the removal persists; the Set methods do not call Save.
        PlayerPrefs.Save();
    }

    private static string GetRecordKey(DateTime date)
    {
        return date.ToString("yyMMdd") + prefsRecordSufix;
    }

    public static bool HaveRecord(DateTime date)
    {
        return PlayerPrefs.HasKey(GetRecordKey(date));
    }

    public static void SetRecord(DateTime date, float newRecord)
    {
        PlayerPrefs.SetFloat(GetRecordKey(date), newRecord);
    }

    public static float GetRecord(DateTime date)
    {
        // A missing record reads as -1 rather than 0.
        return PlayerPrefs.GetFloat(GetRecordKey(date), -1);
    }

    public static void DeleteRecord(DateTime date)
    {
        if (!HaveRecord(date))
            return;

        PlayerPrefs.DeleteKey(GetRecordKey(date));
        PlayerPrefs.Save();
    }

    #endregion

    #region Lock Methods

    public static void Lock()
    {
        PlayerPrefs.SetInt(unlockStr, 0);
    }

    public static void Unlock()
    {
        PlayerPrefs.SetInt(unlockStr, 1);
    }

    private static bool HaveLockPrefs()
    {
        return PlayerPrefs.HasKey(unlockStr);
    }

    public static bool IsUnlock()
    {
        // No stored key means locked.
        if (!HaveLockPrefs())
            return false;

        // Only the stored value 1 counts as unlocked; any other number means locked.
        return PlayerPrefs.GetInt(unlockStr).Equals(1);
    }

    #endregion

    #region DebugMode Methods

    public enum DebugMode
    {
        NORMAL,
        RESTORE,
        /// <summary>
        /// A count marker, not a real mode; ChangeDebugMode rejects it and any value above it.
        /// </summary>
        LENGTH
    }

    public static void ChangeDebugMode(DebugMode newDebugMode)
    {
        int mode = (int)newDebugMode;
        if (mode >= (int)DebugMode.LENGTH)
        {
            return;
        }
        PlayerPrefs.SetInt(restoreStr, mode);
    }

    public static void SetRestoreDebugMode()
    {
        PlayerPrefs.SetInt(restoreStr, ((int)DebugMode.RESTORE));
    }

    private static bool HaveDebugMode()
    {
        return PlayerPrefs.HasKey(restoreStr);
    }

    public static DebugMode GetDebugMode()
    {
        if (!HaveDebugMode())
            return DebugMode.NORMAL;

        switch (PlayerPrefs.GetInt(restoreStr))
        {
            case ((int)DebugMode.NORMAL):
            default:
                // Unknown stored values fall back to NORMAL.
                return DebugMode.NORMAL;

            case ((int)DebugMode.RESTORE):
                return DebugMode.RESTORE;
        }
    }
    #endregion

    private static bool IS_ENABLED = true;

    /// <summary>
    /// Both the static switch and the stored unlock flag must be on.
    /// </summary>
    public static bool IsEnabled() => IS_ENABLED && IsUnlock();

    public static void Enable()
    {
        if (IsEnabled())
            return;

        // Only writes the unlock flag; it does not call Save.
        Unlock();
    }

    #region TimeFormat

    public enum TimeFormat
    {
        MINUTES_AND_SECONDS,
        INCLUDE_FRACTION,
        INCLUDE_FRACTION_THREE_DIGITS,
        MINUTES_AND_SECONDS_SPACE
    }

    public static string GetTextTimeFormat(float time, TimeFormat format)
    {
        // Negative times are shown as zero.
        if (time < 0)
            time = 0;

        // min holds the whole minutes and sec the seconds left over, so 125.5 seconds gives 2 and
        // 5.
        int min = (int)(time / 60f);
        int sec = (int)(time % 60f);

        switch (format)
        {
            default:
            case TimeFormat.MINUTES_AND_SECONDS:
                return string.Format("{0:00}:{1:00}", min, sec);

            case TimeFormat.INCLUDE_FRACTION:
                // Hundredths of a second: 125.5 gives 12550 % 100 = 50, so the text is "02:05:50".
                int partial = (int)(time * 100) % 100;
                return string.Format("{0:00}:{1:00}:{2:00}", min, sec, partial);

            case TimeFormat.INCLUDE_FRACTION_THREE_DIGITS:
                // Thousandths of a second: 125.5 gives 125500 % 1000 = 500, so the text is
                // "02:05:500".
                int partial3Digits = (int)(time * 1000) % 1000;
                return string.Format("{0:00}:{1:00}:{2:000}", min, sec, partial3Digits);

            case TimeFormat.MINUTES_AND_SECONDS_SPACE:
                return string.Format("{0:00} {1:00}", min, sec);
        }
    }

    #endregion
}
