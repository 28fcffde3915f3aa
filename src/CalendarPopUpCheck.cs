/*
 * Runs a small state machine for a check pop-up. Show and ReShow set ACTIVE. Retry sets RETRY
 * while an internet check runs, and EndRetry then hides the pop-up (ACCEPTED) if IsConditionMeet
 * holds or re-shows it otherwise. Subclasses override IsConditionMeet to decide what is being
 * checked.
 */
using UnityEngine;

/// <summary>
/// This class controls a Calendar Pop up used for Internet and Date check.
/// </summary>
public class CalendarPopUpCheck : CalendarPopUp 
{
	public enum PopUpState {
		NONE,
		ACTIVE,
		ACCEPTED,
		RETRY
	}

	private PopUpState currentPopupState;
	
	//===============
	void Awake()
	{
		// Starts at zero scale, on the canvas parent if there is one, so nothing is visible before
		// Show.
		if( canvasParent )
		{
			canvasParent.localScale = Vector2.zero;
		}
		else
		{
			transform.localScale = Vector2.zero;
		}
	}

	/// <summary>
	/// This empty override keeps the base class Start logic from running.
	/// </summary>
	protected override void Start ()
	{

	}

	//===============
	public void Show()
	{
		currentPopupState = PopUpState.ACTIVE;

		CreateBackground();

		doSequence(false);

		popupBeingDisplayed = true;
	}

	//===============
	public void ReShow()
	{
		currentPopupState = PopUpState.ACTIVE;

		DoSequenceRetry();
	}

	//===============
	public void Hide()
	{
		currentPopupState = PopUpState.ACCEPTED;

		// All good
		doSequenceDisappear(true,false);
		SoundManager.instance.playSound("menu_close",0.8f);
	}

	//===============
	public void Retry()
	{
		currentPopupState = PopUpState.RETRY;

		StartCoroutine(GameServices.CheckInternetConnection(EndRetry));
	}

	//===============
	private void EndRetry()
	{
		if( IsConditionMeet() )
		{
			Hide();	
		}
		else
		{
			ReShow();
		}
	}

	//===============
 	public void ButtonContinue()
	{
		// Buttons respond only in the ACTIVE and RETRY states, so taps after Hide are ignored.
		if( !IsActive() ){ return;}
		Hide();
	}

	//===============
 	public void ButtonRetry()
	{
		if( !IsActive() ){ return;}
		Retry();
	}

	//===============
	private void CreateBackground()
	{
		// Only one background is created while bck is set.
		if( !CanCreateBackground() ){ return; }

		bck = Instantiate( backgroundPrefab ) as GameObject;
		if( canvasParent )
		{
			bck.transform.position = Vector3.one;
		}
		else
		{
			bck.transform.position = this.transform.position;
		}		 
	}

	//===============
	private bool CanCreateBackground()
	{
		return (bck == null);
	}

	//===============
	public bool IsActive()
	{
		return currentPopupState.Equals(PopUpState.ACTIVE) || currentPopupState.Equals(PopUpState.RETRY);
	}

	//===============
	public virtual bool IsConditionMeet()
	{
		return true;
	}
}
