/*
 * The check passes only when the internet is connected and the device's date is judged correct.
 */
using UnityEngine;

public class CalendarPopUpCheckDate : CalendarPopUpCheck
{
    public override bool IsConditionMeet()
    {
        return InternetConnection.IsConnected() && DateCheck.IsDevicesDateCorrect();
    }
}
