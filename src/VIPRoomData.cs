/*
 * Tracks whether the VIP room at each checkpoint has been used on the day last played, and stores
 * this in PlayerPrefs under a key built from that day's yyMMdd string. Every public accessor first
 * calls CheckRefresh, which reloads the dictionary when Globals.lastPlayedDay has changed or the
 * dictionary is empty, so the state follows the day without an explicit reset. Each change
 * rewrites the whole dictionary as number:flag pairs, and a day with no stored entry starts from
 * the default, with checkpoints 1 to 15 unused.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public static class VIPRoomData
{
    public enum VIPRoomState
    {
        NOT_USED, ALREADY_USED
    }

    /// <summary>
    /// Read only by IsCheckpointIndexCorrect; the stored state covers whatever numbers the loaded
    /// string holds.
    /// </summary>
    private static List<int> CHECKPOINT_INDEXES = new List<int>() { 5, 10, 15 };

    private static string VIPROOM_STATE_PREFS_SUFIX = "_VIPROOM_STATE";
    /// <summary>
    /// Turns the enum into its integer text, so NOT_USED is stored as 0 and ALREADY_USED as 1.
    /// </summary>
    private static string GetStr(this VIPRoomState VIPRoomState) => ((int)VIPRoomState).ToString();
    private static DateTime CURRENT_DAY = DateTime.MinValue;
    private static Dictionary<int, bool> CHECKPOINT_VIPROOM_STATE = new Dictionary<int, bool>();

    /// <summary>
    /// Used when the day has no stored entry: checkpoints 15 down to 1, all 0; the trailing comma
    /// leaves an empty piece, which loading skips.
    /// </summary>
    private static string VIPROOM_STATE_DEFAULT_VALUE = "15:0,14:0,13:0,12:0,11:0,10:0,9:0,8:0,7:0,6:0,5:0,4:0,3:0,2:0,1:0,";

    private static bool IS_ENABLED = true;

    #region PUBLIC INTERFACE
    public static bool IsCheckpointIndexCorrect(int index) => CHECKPOINT_INDEXES.Contains(index);
    public static bool ShouldBeActive() => IS_ENABLED && PremiumSubscription.IsPrefsSubscriptionActive();

    public static void SetVIPRoomIsUsed(int checkpointNumber, bool isUsed)
    {
        CheckRefresh();

        // Numbers missing from the loaded dictionary are rejected with a log message, and nothing
        // is saved.
        if (!IsCheckpointNumberOnVIPRoomState(checkpointNumber))
        {
            Debug.Log("SetVIPRoomState ERROR!! Checkpoint number: " + checkpointNumber + ", probably this number is wrong (outside 1-15)");
            return;
        }

        CHECKPOINT_VIPROOM_STATE[checkpointNumber] = isUsed;
        SaveCheckpointVIPRoomStateChanges();
    }
    public static bool GetVIPRoomIsUsed(int checkpointNumber)
    {
        CheckRefresh();

        if (!IsCheckpointNumberOnVIPRoomState(checkpointNumber))
        {
            Debug.Log("GetVIPRoomIsUsed ERROR!Checkpoint number: " + checkpointNumber + ", probably this number is wrong (outside 1-15)");
            return false;
        }
        else return CHECKPOINT_VIPROOM_STATE[checkpointNumber];
    }

    /// <summary>
    /// Resetting CURRENT_DAY makes the next accessor reload; if the deleted day is the current one,
    /// that reload finds no key and falls back to the all-unused default.
    /// </summary>
    public static void DeleteCurrentDayData(DateTime date)
    {
        DeleteVIPRoomValue(date);
        CURRENT_DAY = DateTime.MinValue;
    }
    #endregion

    public static void PrintVIPRoomState()
    {
        CheckRefresh();

        foreach (var stateItem in CHECKPOINT_VIPROOM_STATE)
        {
            var checkpointNumStr = stateItem.Key.ToString();
            var isVIPRoomUsedStr = stateItem.Value ? GetStr(VIPRoomState.ALREADY_USED) : GetStr(VIPRoomState.NOT_USED);

            Debug.Log($"Checkpoint number: {checkpointNumStr}; Is VIP room used: {isVIPRoomUsedStr}");
        }
    }

    private static bool IsCheckpointNumberOnVIPRoomState(int checkpointNum) => CHECKPOINT_VIPROOM_STATE.ContainsKey(checkpointNum);

    private static string GetCurrentDayString() => CURRENT_DAY.ToString("yyMMdd");

    #region REFRESH
    private static bool ShouldRefresh() => !IsCurrentDayCorrect() || IsVIPRoomStateEmpty();
    private static bool IsCurrentDayCorrect() => CURRENT_DAY.Equals(Globals.lastPlayedDay);
    private static bool IsVIPRoomStateEmpty() => CHECKPOINT_VIPROOM_STATE.Count <= 0;

    private static void CheckRefresh()
    {
        if (ShouldRefresh()) RefreshDay();
    }
    /// <summary>
    /// CURRENT_DAY is set before loading, because GetVIPRoomStateKey builds the key from it.
    /// </summary>
    private static void RefreshDay()
    {
        CURRENT_DAY = Globals.lastPlayedDay;
        RefreshCheckpointVIPRoomState();
    }
    private static void RefreshCheckpointVIPRoomState()
    {
        LoadCheckpointVIPRoomStateChanges();
    }
    #endregion

    private static void SaveCheckpointVIPRoomStateChanges()
    {
        var sb = new StringBuilder();
        foreach (var stateItem in CHECKPOINT_VIPROOM_STATE)
        {
            var checkpointNumStr = stateItem.Key.ToString();
            var isVIPRoomUsedStr = stateItem.Value ? GetStr(VIPRoomState.ALREADY_USED) : GetStr(VIPRoomState.NOT_USED);

            sb.AppendFormat("{0}:{1},", checkpointNumStr, isVIPRoomUsedStr);
        }

        SetVIPRoomValue(sb.ToString());
    }
    private static void LoadCheckpointVIPRoomStateChanges()
    {
        CHECKPOINT_VIPROOM_STATE.Clear();

        var data = GetVIPRoomValue();
        var dataPerCheckpoint = data.Split(',');
        for (int i = 0; i < dataPerCheckpoint.Length; i++)
        {
            var checkpointData = dataPerCheckpoint[i];
            var checkpointSplit = checkpointData.Split(':');
            if (checkpointSplit.Length < 2) continue; // can happen if the string is ""

            var checkpointNumStr = checkpointSplit[0];
            var isVIPRoomUsedStr = checkpointSplit[1];

            // int.Parse throws on a non-numeric piece, and Add throws if the stored string repeats
            // a checkpoint number.
            var checkpointNum = int.Parse(checkpointNumStr);
            // Any flag other than 1 reads as not used.
            var isVIPRoomUsed = isVIPRoomUsedStr.Equals(GetStr(VIPRoomState.ALREADY_USED));

            CHECKPOINT_VIPROOM_STATE.Add(checkpointNum, isVIPRoomUsed);
        }
    }

    private static string GetVIPRoomValue() => PlayerPrefs.GetString(GetVIPRoomStateKey(), VIPROOM_STATE_DEFAULT_VALUE);
    private static void SetVIPRoomValue(string newVIPRoomStateValue)
    {
        PlayerPrefs.SetString(GetVIPRoomStateKey(), newVIPRoomStateValue);
        PlayerPrefs.Save();
    }

    private static bool HaveVIPRoomValue(DateTime date) => PlayerPrefs.HasKey(GetVIPRoomStateKeyDate(date));
    private static void DeleteVIPRoomValue(DateTime date)
    {
        PlayerPrefs.DeleteKey(GetVIPRoomStateKeyDate(date));
        PlayerPrefs.Save();
    }

    private static string GetVIPRoomStateKeyDate(DateTime date) => (date.ToString("yyMMdd") + VIPROOM_STATE_PREFS_SUFIX);
    /// <summary>
    /// Depends on CURRENT_DAY, so reads and writes reach the intended day only after CheckRefresh
    /// has run.
    /// </summary>
    private static string GetVIPRoomStateKey() => GetCurrentDayString() + VIPROOM_STATE_PREFS_SUFIX;


}
