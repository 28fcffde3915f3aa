/*
 * Keeps a three-way flag in PlayerPrefs (not set, pending, done) and an in-memory queue of locked
 * special characters to work through. SetPending stores the flag and fills the queue. Callers then
 * check AreSpecialCharactersRemaining, read the head and remove it, until the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SpecialCharactersPopup
{
    // Member enums/structs.
    private enum State
    {
        PENDING = 0,
        DONE = 1,
        NOT_FOUND = -1
    }

    // Member static variables.
    private static string PENDING_PREFS_KEY = "SpecialCharacterPending";

    /// <summary>
    /// Held only in memory, so it starts empty each run. SetPending appends without clearing, so
    /// calling it again adds the characters a second time.
    /// </summary>
    private static List<CharacterManager.CharacterPack> specialCharactersRemaining = new List<CharacterManager.CharacterPack>();

    public static bool IsNotSet()
    {
        return GetCurrentState().Equals(State.NOT_FOUND);
    }

    public static bool IsPending()
    {
        return GetCurrentState().Equals(State.PENDING);
    }

    public static bool IsDone()
    {
        return GetCurrentState().Equals(State.DONE);
    }

    public static void SetPending()
    {
        PlayerPrefs.SetInt(PENDING_PREFS_KEY, (int)State.PENDING);

        // Set all the current special character to check if they are unlocked.
        if (CharacterManager.instance != null)
        {
            Debug.Log("Adding special characters to remaining list...");
            specialCharactersRemaining.AddRange(CharacterManager.instance.GetLockSpecialCharacters());
        }
    }

    public static bool AreSpecialCharactersRemaining()
    {
        return specialCharactersRemaining.Count > 0;
    }

    public static CharacterManager.CharacterPack GetNextSpecialCharacterRemaining()
    {
        // Reads the head without removing it. On an empty queue the List indexer throws, and so
        // does RemoveSpecialCharacterRemaining.
        return specialCharactersRemaining[0];
    }

    public static void RemoveSpecialCharacterRemaining()
    {
        Debug.Log("Remove remaining special character: " + specialCharactersRemaining[0].characterName);
        specialCharactersRemaining.RemoveAt(0);
    }

    public static void SetDone()
    {
        PlayerPrefs.SetInt(PENDING_PREFS_KEY, (int)State.DONE);
    }

    public static void DeleteFlag()
    {
        PlayerPrefs.DeleteKey(PENDING_PREFS_KEY);
    }

    // Internal methods.
    private static State GetCurrentState()
    {
        // A missing key gives NOT_FOUND (-1).
        return (State)PlayerPrefs.GetInt(PENDING_PREFS_KEY, (int)State.NOT_FOUND);
    }
}
