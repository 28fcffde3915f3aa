/*
 * Offers the free, auto and fruit checkpoint modes. Choosing one marks the level for a forced
 * reload, switches the mode and hides the popup.
 */
using UnityEngine;

public class CalendarPopUpCheckpointMode : CalendarPopUpCheck
{
    protected override void Start()
    {
        bck = Instantiate(backgroundPrefab);
        // The background is placed at the calendar camera's x and y at depth -3 only when both the
        // controller and its camera exist.
        if ((bool)CalendarController.instance && (bool)CalendarController.instance.cam)
        {
            bck.transform.position = new Vector3(CalendarController.instance.cam.transform.position.x, CalendarController.instance.cam.transform.position.y, -3f);
        }
    }

    public void ButtonFreeMode()
    {
        PressButtonChangeCheckpointMode(PremiumCheckpoint.MODE.FREE);
    }

    public void ButtonAutoMode()
    {
        PressButtonChangeCheckpointMode(PremiumCheckpoint.MODE.AUTO);
    }

    public void ButtonFruitMode()
    {
        PressButtonChangeCheckpointMode(PremiumCheckpoint.MODE.FRUIT);
    }

    private void PressButtonChangeCheckpointMode(PremiumCheckpoint.MODE newMode)
    {
        // Presses are ignored unless this popup is active.
        if (!IsActive())
        {
            return;
        }
        Globals.FORCE_LEVEL_RELOAD = true;
        PremiumCheckpoint.ChangeCheckpointMode(newMode);
        Hide();
    }
}
