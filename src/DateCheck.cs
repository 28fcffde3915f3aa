/*
 * Tracks whether the device's local date matches a date supplied by a server, so it can be
 * reported as a status string.
 */
using System;
using UnityEngine;

public static class DateCheck
{
    public enum STATE { NOT_CHECKED, WRONG_DATE, CORRECT_DATE }
    public static string[] statusString = new string[] { "NotChecked", "No", "Yes" };
    public static STATE currentState = STATE.NOT_CHECKED;

    /// <summary>
    /// Holds only the date part. It stays null until SetServerDate is first called; until then
    /// currentState stays NOT_CHECKED, so IsDevicesDateCorrect returns false.
    /// </summary>
    static DateTime? serverDate = null;

    private static void ChangeState(STATE newState)
    {
        if (currentState.Equals(newState)) return;
        currentState = newState;
    }

    public static void SetServerDate(DateTime _serverDate)
    {
        serverDate = _serverDate.Date;
        RefreshDateState();
    }

    private static bool IsServerDateInit()
    {
        return serverDate != null;
    }

    private static bool AreDatesMatching()
    {
        if (!IsServerDateInit()) return true;
        DateTime currentDate = System.DateTime.Now.Date;
        return currentDate.Equals(serverDate);
    }

    private static void RefreshDateState()
    {
        ChangeState(AreDatesMatching() ? STATE.CORRECT_DATE : STATE.WRONG_DATE);
    }

    public static bool IsDevicesDateCorrect()
    {
        return currentState.Equals(STATE.CORRECT_DATE);
    }

    public static string GetStatusString()
    {
        // Indexes statusString by enum position, so both must keep the same order; for example,
        // WRONG_DATE gives "No".
        return statusString[(int)currentState];
    }
}
