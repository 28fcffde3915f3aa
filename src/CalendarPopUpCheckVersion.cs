using UnityEngine;

/// <summary>
/// Used for app version check pop up.
/// </summary>
public class CalendarPopUpCheckVersion : CalendarPopUpCheck {
  [Header("Update Check")]
  public string appleURL;
  public string androidURL;

  //===============
  public void GoToUpdatePage()
  {

      string url = "http://www.ralnozo.com";
      // The store URL for the running platform replaces the first value.
      url = Application.platform == RuntimePlatform.IPhonePlayer ? appleURL : androidURL;

      SoundManager.instance.playSound("menu_close",0.8f);
      Application.OpenURL(url);
  }

  //===============
  public void Cancel()
  {

    AndroidBackButton.instance.showingPauseOverlay = false;
    inGamePopupDisplayed = false;
    Globals.canPressCOG = true;

    // Cancel clears the pause, pop-up and COG flags and resets time scale so play can go on.
    UpdateChecker.instance.ShowingPopupOnStart = false;
    doSequenceDisappear(true,false);
    SoundManager.instance.playSound("menu_close",0.8f);
    Time.timeScale = 1.0f;
  }

  public override bool IsConditionMeet ()
  {
    // Without an UpdateChecker instance the check fails.
    return UpdateChecker.instance != null && !UpdateChecker.instance.IsThereVersionDiff ();
  }
}
