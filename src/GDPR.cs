using UnityEngine;

/// <summary>
/// The player's consent to the privacy policy and terms: asked by the title screen's GDPR pop-up
/// until given, then kept in PlayerPrefs.
/// </summary>
public static class GDPR
{
    private const string prefsGDPR = "gdpr_accepted";

    public static void Accept()
    {
        PlayerPrefs.SetInt(prefsGDPR, Enums.GetInt(Enums.Value.ENABLED));
        PlayerPrefs.Save();
    }

    public static bool IsAccepted()
    {
        return PlayerPrefs.GetInt(prefsGDPR, Enums.GetInt(Enums.Value.DISABLED)) == Enums.GetInt(Enums.Value.ENABLED);
    }
}
