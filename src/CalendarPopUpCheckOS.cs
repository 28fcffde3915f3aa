using UnityEngine;

/// <summary>
/// Used for OS version check pop up.
/// </summary>
public class CalendarPopUpCheckOS : CalendarPopUpCheck 
{
	//===============
	public override bool IsConditionMeet()
	{
		// Passes unless the OS counts as old.
		return !CheckOS.IsOldVersion () ;
	}
}
