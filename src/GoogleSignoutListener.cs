/*
 * Keeps the player's auto sign-in preference in PlayerPrefs and routes the sign-in button to
 * sign-in or sign-out through GameServices.
 */
using UnityEngine;

public class GoogleSignoutListener : MonoBehaviour
{
    public static bool autoSignIn = false;
    public static bool hasCalledSignIn;

    public static void init()
    {
        // With no stored key the preference defaults to on; a stored 1 means on and any other
        // value means off.
        if (!PlayerPrefs.HasKey("auto sign in"))
        {
            autoSignIn = true;
        }
        else if (PlayerPrefs.GetInt("auto sign in") == 1)
        {
            autoSignIn = true;
        }
        else
        {
            autoSignIn = false;
        }
    }

    public void ActivateAutoSignIn()
    {
        autoSignIn = true;
        PlayerPrefs.SetInt("auto sign in", 1);
        PlayerPrefs.Save ();
    }

    public void CancelAutoSignIn()
    {
        autoSignIn = false;
        PlayerPrefs.SetInt("auto sign in", 0);
        PlayerPrefs.Save();
    }

    public static void signIn()
    {
        // The first call in a process uses the ordinary sign-in, and later calls, once
        // hasCalledSignIn is set, force it instead.
        if (hasCalledSignIn)
        {
            GameServices.ForceSignIn();
        }
        else
        {
            GameServices.GooglePlayServicesUserSignIn();
            hasCalledSignIn = true;
        }
    }

    public void GoogleButtonPress()
    {
        if (GameServices.IsPlayerSignedIn())
        {
            GameServices.ForceSignOut();
        }
        else
        {
            signIn();
        }
    }
}
