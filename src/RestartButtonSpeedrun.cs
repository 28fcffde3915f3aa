/*
 * Restarts the speedrun level for the last clicked calendar day. It plays a click, fades the
 * music, deletes that day's saved level data, refreshes the seed for the date and then starts the
 * level.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class RestartButtonSpeedrun : MonoBehaviour {

    public void Restart()
    {
        System.DateTime targetDate = Globals.lastClickedDay;


        SoundManager.instance.playSound("menu_click", 0.5f, false, 1f);
        SoundManager.instance.fadeOutMusic();
        Game.DeleteLevelData(targetDate);

        Globals.RefreshSeed(targetDate);


        CalendarController.instance.startLevel();

    }
}
