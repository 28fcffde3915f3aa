/*
 * Holds the last known internet connection state, which is set from outside through ChangeState,
 * along with its label for reporting.
 */
using System;
using UnityEngine;

public static class InternetConnection
{
    public const string TEST_WEBSITE = "https://www.google.com";

    public enum STATE { NOT_CHECKED, NO_INTERNET, CONNECTED }
    /// <summary>
    /// Indexed by enum position, so it must keep the order of STATE.
    /// </summary>
    public static string[] statusString = new string[] { "NotChecked", "Offline", "Online" };
    public static STATE currentState = STATE.NOT_CHECKED;

    public static void ChangeState(STATE newState)
    {
        if (currentState.Equals(newState)) return;
        currentState = newState;
    }

    public static bool IsConnected()
    {
        return currentState.Equals(STATE.CONNECTED);
    }

    public static string GetStatusString()
    {
        return statusString[(int)currentState];
    }
}
