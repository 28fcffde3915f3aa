using UnityEngine;

/// <summary>
/// Vibration on button presses, jumps and deaths. The settings switch it on and off through the
/// "haptic enabled" pref (1 on, 0 off; a missing key counts as on, as TogglePrefs reads it).
/// </summary>
public class HapticFeedback
{
    // The feedback kinds, named as on iOS; on Android each one is a vibration of its own length
    public enum iOSFeedbackType
    {
        ImpactLight,
        Failure
    }

    private const string prefsHaptic = "haptic enabled";

    private static HapticFeedback instance;

    public static HapticFeedback Instance
    {
        get
        {
            // Scenes started without the title screen still get one
            if (instance == null) Init();
            return instance;
        }
    }

    public static void Init()
    {
        if (instance == null)
        {
            instance = new HapticFeedback();
        }

        if (!PlayerPrefs.HasKey(prefsHaptic))
        {
            PlayerPrefs.SetInt(prefsHaptic, Enums.GetInt(Enums.Value.ENABLED));
        }
    }

    public static bool IsFlagEnabled()
    {
        return PlayerPrefs.GetInt(prefsHaptic, Enums.GetInt(Enums.Value.ENABLED)) == Enums.GetInt(Enums.Value.ENABLED);
    }

    public static void ToggleFlag()
    {
        PlayerPrefs.SetInt(prefsHaptic, IsFlagEnabled() ? Enums.GetInt(Enums.Value.DISABLED) : Enums.GetInt(Enums.Value.ENABLED));
        PlayerPrefs.Save();
    }

    public void PressButton()
    {
        Trigger(iOSFeedbackType.ImpactLight);
    }

    public void Trigger(iOSFeedbackType feedbackType)
    {
        if (!IsFlagEnabled()) return;

        Vibration.Vibrate(GetDuration(feedbackType));
    }

    // Milliseconds of vibration for each kind
    private long GetDuration(iOSFeedbackType feedbackType)
    {
        switch (feedbackType)
        {
            case iOSFeedbackType.Failure: return 80;
            default: return 15;
        }
    }
}
