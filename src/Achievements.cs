/*
 * Records achievement unlocks in PlayerPrefs and reports them to GameServices. unlockAchievement
 * first stores a flag of 1 under the achievement's key, then reports it only if it has not already
 * been reported in this run. RefreshPrefs reports again every achievement whose flag is stored.
 * The enum's integer value indexes all three string arrays, so their order must match the enum's
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class Achievements : MonoBehaviour {

    /// <summary>
    /// Holds enum values as ints for achievements already reported; being static, it lasts for the
    /// whole run and is shared by every caller.
    /// </summary>
    public static List<int> alreadyUnlockedThisSession = new List<int>();

    /// <summary>
    /// Members 0 to 10 index the key and ID arrays; MAX equals 11 and serves only as the count and
    /// the upper bound check.
    /// </summary>
    public enum ACHIEVEMENT {
        FIRST_GOLD,
        FIRST_SILVER,
        FIRST_BRONZE,

        AN_APPLE_A_DAY,
        DONT_CHECK_IN,
        DONT_GET_THE_CHECK,

        CHECKPOINT_CHARLIE,
        GOING_FOR_GOLD,
        GOLDEN_MILE,

        FRUIT_BASKET,
        FRUIT_SALAD,
        MAX
    }

    /// <summary>
    /// PlayerPrefs keys in enum order; inserting an enum member without a matching entry here
    /// shifts every later mapping.
    /// </summary>
    private static string[] achievementKey = new string[] {
        "ACHIEVEMENT_First_Gold",
        "ACHIEVEMENT_First_Silver",
        "ACHIEVEMENT_First_Bronze",
        "ACHIEVEMENT_An_Apple_A_Day",
        "ACHIEVEMENT_Dont_Check_In",
        "ACHIEVEMENT_Dont_Get_The_Check",
        "ACHIEVEMENT_Checkpoint_Charlie",
        "ACHIEVEMENT_Going_For_Gold",
        "ACHIEVEMENT_Golden_Mile",
        "ACHIEVEMENT_Fruit_Basket",
        "ACHIEVEMENT_Fruit_Salad"
    };

    public static string[] ios_achievements = new string[] {
        "com.ralnozo.leapday.firstgold",
        "com.ralnozo.leapday.firstsilver",
        "com.ralnozo.leapday.firstbronze",
        "com.ralnozo.leapday.appleaday",
        "com.ralnozo.leapday.dontcheckin",
        "com.ralnozo.leapday.dontgetthecheck",
        "com.ralnozo.leapday.checkpointcharlie",
        "com.ralnozo.leapday.goingforgold",
        "com.ralnozo.leapday.goldenmile",
        "com.ralnozo.leapday.fruitbasket",
        "com.ralnozo.leapday.fruitsalad"
    };

    public static string[] android_achievements = new string[] {
        "YOUR_ANDROID_ACHIEVEMENT_ID_FIRST_GOLD",
        "YOUR_ANDROID_ACHIEVEMENT_ID_FIRST_SILVER",
        "YOUR_ANDROID_ACHIEVEMENT_ID_FIRST_BRONZE",
        "YOUR_ANDROID_ACHIEVEMENT_ID_AN_APPLE_A_DAY",
        "YOUR_ANDROID_ACHIEVEMENT_ID_DONT_CHECK_IN",
        "YOUR_ANDROID_ACHIEVEMENT_ID_DONT_GET_THE_CHECK",
        "YOUR_ANDROID_ACHIEVEMENT_ID_CHECKPOINT_CHARLIE",
        "YOUR_ANDROID_ACHIEVEMENT_ID_GOING_FOR_GOLD",
        "YOUR_ANDROID_ACHIEVEMENT_ID_GOLDEN_MILE",
        "YOUR_ANDROID_ACHIEVEMENT_ID_FRUIT_BASKET",
        "YOUR_ANDROID_ACHIEVEMENT_ID_FRUIT_SALAD"
    };

    /// <summary>
    /// Has no bounds check, so MAX or higher would throw IndexOutOfRangeException; callers check
    /// against MAX or loop below it first.
    /// </summary>
    private static string GetAchievementKey(ACHIEVEMENT achievement) {
        return achievementKey[(int)achievement];
    }

    public static void unlockAchievement(ACHIEVEMENT ach) {
        //add it to the list of achievements to be unlocked on next login
        if (ach >= ACHIEVEMENT.MAX) {
            return;
        }

        // The flag is written before the session check, so a repeated unlock still makes sure the
        // pref is stored.
        SetAchievementPrefsActive(ach);

        //check if we have already unlocked this
        if (alreadyUnlockedThisSession.Contains((int)ach)) {
            return;
        }

        alreadyUnlockedThisSession.Add((int)ach);

        ExecuteUnlockAchievement(ach);
    }

    private static void ExecuteUnlockAchievement(ACHIEVEMENT ach) {
        // Reports the android_achievements entry at the enum's index; no result is checked here.
        GameServices.ReportAchievement(android_achievements[(int)ach]);
    }

    /// <summary>
    /// Skips alreadyUnlockedThisSession and does not add to it, so stored achievements are reported
    /// again on each call.
    /// </summary>
    public static void RefreshPrefs() {
        for (int i = 0; i < (int)ACHIEVEMENT.MAX; i++) {
            ACHIEVEMENT achievement = (ACHIEVEMENT)i;
            if (IsAchievementPrefsActive(achievement)) {
                ExecuteUnlockAchievement(achievement);
            }
        }
    }

    private static void SetAchievementPrefsActive(ACHIEVEMENT achievement) {
        if (IsAchievementPrefsActive(achievement)) {
            //Already active. Do nothing
            return;
        }

        // Save writes to disk at once, so the unlock survives if the app ends before a normal
        // quit.
        PlayerPrefs.SetInt(GetAchievementKey(achievement), 1);
        PlayerPrefs.Save();
    }

    private static int GetAchievementPrefsActive(ACHIEVEMENT achievement) {
        // A missing key gives -1, and any value other than 1 counts as not unlocked.
        return PlayerPrefs.GetInt(GetAchievementKey(achievement), -1);
    }

    private static bool IsAchievementPrefsActive(ACHIEVEMENT achievement) {
        if (!PlayerPrefs.HasKey(GetAchievementKey(achievement))) {
            return false;
        }

        return GetAchievementPrefsActive(achievement) == 1;
    }
}
