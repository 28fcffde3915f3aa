/*
 * Counts whole days since 08:00 UTC on 1 January 1970, then adds three, giving a day number.
 */
using System;
using UnityEngine;
 
public class DateUtils 
{
    public static int GetDayNumber()
    {
        DateTime _epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        int num = (int)(System.DateTime.UtcNow - _epochStart).TotalDays + 3;
        return num;
    }

}
