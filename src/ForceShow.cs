/*
 * Maps each Mode to a PlayerPrefs key by its enum position, so PrefsStr order must match the enum;
 * a mode is active only when its stored integer is 1.
 */
using UnityEngine;

public static class ForceShow {
    public enum Mode {
        NONE,
        SPEEDRUN_UNLOCK,
    }

    public static string[] PrefsStr = { "", "SpeedrunUnlocked" };
    public static string GetStr(this ForceShow.Mode mode) {
        return PrefsStr[(int)mode];
    }
    static int ACTIVE_NUMBER = 1;

    public static bool IsActive(this ForceShow.Mode mode) {
        return PlayerPrefs.GetInt(mode.GetStr(), -1).Equals(ACTIVE_NUMBER);
    }
}
