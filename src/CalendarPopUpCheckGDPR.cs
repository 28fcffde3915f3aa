/*
 * Shows a consent pop-up. OK records acceptance, hides the pop-up and then runs the optional
 * callback. The check counts as met once GDPR reports acceptance.
 */
using UnityEngine;
using System;

/// <summary>
/// Used for GDPR consent pop up.
/// </summary>
public class CalendarPopUpCheckGDPR : CalendarPopUpCheck 
{
	[Header("GDPR")]
	public Link privacyLink;
	public Link termsLink;

	private Action callback;

	//===============
	protected override void Start () 
	{
		// base.Start is the empty override, so only the link button setup runs here.
		base.Start ();
	
		Setup ();
	}

	//===============
	public void SetOkButtonCallback( Action _callback )
	{
		callback = _callback;
	}

	//===============
	private void Setup()
	{
		privacyLink.SetupButton ();
		termsLink.SetupButton ();
	}

	//===============
	public void ButtonOK()
	{
		GDPR.Accept ();
		Hide ();

		if( callback != null )
		{
			callback();
		}
	}

	//===============
	public override bool IsConditionMeet()
	{
		return GDPR.IsAccepted ();
	}
}
