/*
 * Holds the premium checkpoint mode as static state that is persisted in PlayerPrefs. Init
 * restores the stored mode, Activate applies the initial premium mode, and ToggleCheckpointMode
 * cycles through availableModes. Every effective change notifies onModeChangeEvent and writes the
 * new mode's number. Each mode maps to the name of a level chunk, and a separate flag records
 * whether first-checkpoint mode is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PremiumCheckpoint
{
    //Current mode for the checkpoint
    public static MODE CURRENT_MODE = MODE.NONE;

    public enum MODE
    {
        NONE = -1,
        FREE = 0,
        AUTO = 1,
        FRUIT = 2
    }

    //Chunks names for their respective modes
    public static Dictionary<MODE, string> CHECKPOINT_MODE_CHUNK_NAMES = new Dictionary<MODE, string>()
    {
        { MODE.NONE,     "Levels/checkpoint"},
        { MODE.FREE,     "Levels/checkpoint_premium"},
        { MODE.AUTO,     "Levels/checkpoint_premium"},
        { MODE.FRUIT,    "Levels/checkpoint_premium_fruit" }
    };

    //Numbers to include in the toggling cycle
    public static List<MODE> availableModes = new List<MODE> { MODE.FREE, MODE.AUTO };

    //PlayerPref string
    public const string CHECKPOINT_MODE_KEY = "auto_checkpoint";
    /// <summary>
    /// Stores 1 or 0. When the key is absent, IsFirstCheckpointModeEnabled reports false.
    /// </summary>
    public const string CHECK_FIRST_PREMIUM_KEY = "setup_checkpoint_mode";

    public static MODE INITIAL_PREMIUM_MODE = MODE.FREE;

    //Listen for changes
    public delegate void OnModeChange(MODE newMode);
    /// <summary>
    /// Raised with the new mode on every effective mode change.
    /// </summary>
    public static event OnModeChange onModeChangeEvent;

    public static int GetNumber(this MODE mode)
    {
        return (int)mode;
    }

    public static string GetChunkName(this MODE mode)
    {
        return CHECKPOINT_MODE_CHUNK_NAMES[mode];
    }

    public static void Init()
    {
        // With nothing stored, PlayerPrefs returns 0, so the mode becomes FREE.
        ChangeCheckpointMode(GetPlayerPrefsMode());
    }

    //Change the current mode number
    public static void Activate()
    {
        ChangeCheckpointMode(INITIAL_PREMIUM_MODE);
    }

    public static void ChangeCheckpointMode(int newCheckpointModeNumber)
    {
        ChangeCheckpointMode((MODE)newCheckpointModeNumber);
    }

    //Change the current mode
    public static void ChangeCheckpointMode(MODE newCheckpointMode)
    {
        // Re-applying the current mode does nothing: no event fires and nothing is written.
        if (newCheckpointMode.Equals(CURRENT_MODE))
        {
            Debug.Log("Can't change checkpoint mode, new mode is the same as the current one");
            return;
        }

        CURRENT_MODE = newCheckpointMode;
        Debug.Log("NEW CURRENT CHECKPOINT MODE: " + CURRENT_MODE);

        // Listeners run before the new value is written. The write is not saved to disk here.
        if (onModeChangeEvent != null) onModeChangeEvent(CURRENT_MODE);

        PlayerPrefs.SetInt(CHECKPOINT_MODE_KEY, (int)CURRENT_MODE);
    }

    //Toggle the current mode
    public static void ToggleCheckpointMode()
    {
        //Do nothing
        if(CURRENT_MODE.Equals(MODE.NONE))
        {
            // NONE can be left only through ChangeCheckpointMode, Activate or Init.
            Debug.Log("Can't toggle checkpoint mode, current mode is NONE; Premium Checkpoint is disabled");
            return;
        }

        ChangeCheckpointMode(GetNextMode());
    }

    //Return the default mode of the toggle list
    private static MODE GetDefaultMode()
    {
        return availableModes[0];
    }

    //Return the next mode in the list
    private static MODE GetNextMode()
    {
        // NONE and FRUIT are outside the cycle, so from either of them the next mode is FREE.
        if (!availableModes.Contains(CURRENT_MODE))
        {
            Debug.Log("Can't find next checkpoint mode, the current mode is not in the Toggleable Modes list");
            Debug.Log("Returning first element in the Toggleable Modes list...");
            return GetDefaultMode();
        }

        int currentIndex = availableModes.IndexOf(CURRENT_MODE);
        // Wraps to index 0 after the last entry: with {FREE, AUTO}, FREE goes to AUTO and AUTO
        // goes back to FREE.
        int nextIndex = currentIndex + 1 >= availableModes.Count ? 0 : currentIndex + 1;

        

        return availableModes[nextIndex];
    }

    private static MODE GetPlayerPrefsMode()
    {
        int modeNumber = PlayerPrefs.GetInt(CHECKPOINT_MODE_KEY);
        // Any stored integer is cast directly to MODE.
        MODE retrievedMode = (MODE)modeNumber;

        return retrievedMode;
    }

    public static string GetCurrentChunkName()
    {
        return GetChunkName(CURRENT_MODE);
    }

    public static bool DoesFirstCheckpointModeExists()
    {
        return PlayerPrefs.HasKey(CHECK_FIRST_PREMIUM_KEY);
    }

    public static bool IsFirstCheckpointModeEnabled()
    {
        if (!DoesFirstCheckpointModeExists())
        {
            return false;
        }

        return PlayerPrefs.GetInt(CHECK_FIRST_PREMIUM_KEY).Equals(1);
    }

    public static void EnableFirstCheckpointMode()
    {
        PlayerPrefs.SetInt(CHECK_FIRST_PREMIUM_KEY, 1);
    }

    public static void DisableFirstCheckpointMode()
    {
        PlayerPrefs.SetInt(CHECK_FIRST_PREMIUM_KEY, 0);
    }
}
