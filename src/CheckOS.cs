/*
 * Decides whether the device runs an OS below a remotely configured minimum. LoadRemoteValue reads
 * the on/off flag and the minimum versions from Unity RemoteSettings, falling back to the
 * defaults. Until it runs, the flag stays false and IsOldVersion returns false. When active,
 * IsOldVersion reads the Android API level through JNI and compares it to the Android minimum.
 */
using UnityEngine;
using UnityEngine.Analytics;

// Controls the cases where we're using an older version of the operative system
public static class CheckOS
{
    public static bool IsCheckOSVersionActive() { return IS_ACTIVE_CHECK_MIN_OS_VERSION; }

    private static bool IS_ACTIVE_CHECK_MIN_OS_VERSION;
    private const bool DEFAULT_CHECK_MIN_OS_VERSION = false;
    private const string CHECK_MIN_OS_VERSION_STRING = "CHECK_MINIMUM_OS_VERSION";

    private static int ACTIVE_MIN_IOS_OS_VERSION = 11;
    private const int DEFAULT_MIN_IOS_OS_VERSION = 11;
    private const string MIN_IOS_OS_STRING = "MIN_IOS_OS_VERSION";

    private static int ACTIVE_MIN_ANDROID_OS_VERSION = 23;
    private const int DEFAULT_MIN_ANDROID_OS_VERSION = 23;
    private const string MIN_ANDROID_OS_STRING = "MIN_ANDROID_OS_VERSION";

    private static int NO_OS_VERSION_VALUE = -1;

    public static bool IsOldVersion()
    {
        if(!IsCheckOSVersionActive())
        {
            return false;
        }

        var operativeSystemVersion = GetOperativeSystemVersion();

        // With a minimum of 23, API level 22 returns true and 23 returns false.
        return operativeSystemVersion < ACTIVE_MIN_ANDROID_OS_VERSION;
    }

    public static void LoadRemoteValue()
    {
        IS_ACTIVE_CHECK_MIN_OS_VERSION = RemoteSettings.GetBool(CHECK_MIN_OS_VERSION_STRING, DEFAULT_CHECK_MIN_OS_VERSION);
        Debug.Log("--IS_ACTIVE_CHECK_MIN_OS_VERSION: " + IS_ACTIVE_CHECK_MIN_OS_VERSION);

        ACTIVE_MIN_IOS_OS_VERSION = RemoteSettings.GetInt(MIN_IOS_OS_STRING, DEFAULT_MIN_IOS_OS_VERSION);
        Debug.Log("--ACTIVE_MIN_IOS_OS_VERSION: " + ACTIVE_MIN_IOS_OS_VERSION);

        ACTIVE_MIN_ANDROID_OS_VERSION = RemoteSettings.GetInt(MIN_ANDROID_OS_STRING, DEFAULT_MIN_ANDROID_OS_VERSION);
        Debug.Log("--ACTIVE_MIN_ANDROID_OS_VERSION: " + ACTIVE_MIN_ANDROID_OS_VERSION);
    }

    private static int GetOperativeSystemVersion()
    {
        // Reads android.os.Build.VERSION.SDK_INT, the integer API level.
        var versionClass = AndroidJNI.FindClass("android/os/Build$VERSION");
        var fieldId = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");
        int apiLevel = AndroidJNI.GetStaticIntField(versionClass, fieldId);
        return apiLevel;
    }
}
