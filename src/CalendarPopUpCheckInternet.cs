/*
 * The check passes in every connection state except NO_INTERNET.
 */
using UnityEngine;

public class CalendarPopUpCheckInternet : CalendarPopUpCheck
{
    public override bool IsConditionMeet()
    {
        return !InternetConnection.currentState.Equals(InternetConnection.STATE.NO_INTERNET);
    }
}

/// <summary>
/// Pairs a URL with a UI button. SetupButton must be called before a click opens the URL.
/// </summary>
[System.Serializable]
public struct Link
{
    public string url;
    public UnityEngine.UI.Button button;

    public void SetupButton()
    {
        button.onClick.AddListener(OpenURL);
    }

    private void OpenURL()
    {
        Application.OpenURL(url);
    }
};
