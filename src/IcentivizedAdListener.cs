/*
 * Receives the rewarded-ad callbacks and applies the result to whatever a caller stored in the
 * static fields. Chest.openChest stores a TwoChests pair; a calendar popup target is handled the
 * same way. The watched and closed callbacks restore timeScale 1, unlock the stored target and
 * then clear it, so a later callback does not reward it again. The not-watched callback leaves
 * both targets set.
 */
using UnityEngine;

public class IcentivizedAdListener : MonoBehaviour
{
  public enum REWARD
  {
    CONTINUE,
    GET_LIVES
  }

  public static REWARD reward = REWARD.CONTINUE;
  public static TwoChests targetChest;
  public static CalendarPopUp calendarPopUp;
  public static bool unlockingDayVideo;

  public void VideoWatched()
  {
    AndroidBackButton.instance.pauseOnFocus = true;
    Debug.Log("???? Video watched " + Time.timeScale);
    Time.timeScale = 1;

    // A pending chest takes priority; the popup is handled only when no chest is stored.
    if (targetChest)
    {
        // Only this path plays the ad chest's open animation; AdClosed unlocks without it.
        targetChest.adChest.visualiseOpenChest();
        targetChest.disableFruitChest();

        SoundManager.instance.playSound("chest_open", 0.8f);
        SoundManager.instance.playSound("checkpoint_unlock", 0.8f);

        targetChest.unlockCheckpoint();
        targetChest = null;
    } else if (calendarPopUp)
    {
        calendarPopUp.continueUNLOCKANDPLAY();
        calendarPopUp = null;

    }

    SoundManager.instance.tweenMusicVolume(1f, 0.3f);
  }

  public void VideoNotWatched()
  {
    AndroidBackButton.instance.pauseOnFocus = true;
    Debug.Log("???? Video not watched " + Time.timeScale);
    if (targetChest)
    {
        SoundManager.instance.playSound("chest_open", 0.8f);
        Time.timeScale = 1;
        SoundManager.instance.tweenMusicVolume(0.3f, 0f);
    }
    else if (calendarPopUp)
    {
        calendarPopUp.pressedCANCEL();
    }
  }

  public void AdClosed()
  {
    AndroidBackButton.instance.pauseOnFocus = true;
    Time.timeScale = 1;
    SoundManager.instance.tweenMusicVolume(1f, 0.3f);
  
    if (targetChest)
    {
        targetChest.disableFruitChest();

        SoundManager.instance.playSound("chest_open", 0.8f);
        SoundManager.instance.playSound("checkpoint_unlock", 0.8f);

        targetChest.unlockCheckpoint();
        targetChest = null;
    } if (calendarPopUp)
    {
        calendarPopUp.continueUNLOCKANDPLAY();
        calendarPopUp = null;
    }
  }

  public void AdWillShow()
  {
    Time.timeScale = 0;
    SoundManager.instance.tweenMusicVolume(0f, 0.3f);
  }
}
