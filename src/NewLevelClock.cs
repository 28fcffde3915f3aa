/*
 * Shows a countdown to 23:59:59 of the day the component started, splitting the remaining time
 * into hours, minutes and seconds across three NumberComponent displays. When the countdown
 * reaches zero it plays the transition, then the loop. Show slides the clock in or out with a
 * DOTween move, and the down flag keeps each direction from replaying.
 */
using UnityEngine;
using DG.Tweening;
using System;
using LeapDay;
using UnityEngine.UI;

public class NewLevelClock : MonoBehaviour
{
	public NumberComponent hours;
	public NumberComponent minutes;
	public NumberComponent seconds;

	public AnimatedElement transition;
	public AnimatedElement availableLoop;

	public GameObject checkpointShare;
	public ShareScreenButton shareButton;

	public Sprite appleShare;
	public Sprite googleShare;
	public SpriteRenderer shareIcon;

	public GameObject selfieButton;

	public bool Down {
		get { return down; }
	        
		set {
			down = value;
		}
	}

	DateTime time = new DateTime ();
	DateTime midnight;

	bool down = false;
	bool finished = false;

	private Camera cachedCamera;

	void Start ()
	{
		cachedCamera = Camera.main;
		time = Globals.getCurrentTime ();

		// Fixed once in Start. At 23:00:00 the display reads 0:59:59.
		midnight = new DateTime (time.Year, time.Month, time.Day, 23, 59, 59);
		shareIcon.sprite = googleShare;
	}

	void Update ()
	{
		time = Globals.getCurrentTime ();

		TimeSpan diff = midnight - time;

		int thours = diff.Hours;
		int tmins = diff.Minutes;
		int tsecs = diff.Seconds;
		hours.SetNumber (thours);
		minutes.SetNumber (tmins);
		seconds.SetNumber (tsecs);

		// The finished flag makes Finish run only once, even though Update keeps running after the
		// deadline.
		if (diff.TotalSeconds <= 0 && !finished) {
			Finish ();
			finished = true;
		}
	}

	public void Show (bool show)
	{
		if (show) {
			if (!down) {
				SoundManager.instance.playSound ("clock_in", 0.8f);
				// Shown position is orthographicSize + 10 and hidden is + 280, with the iPhone X
				// offset added to both.
				this.transform.DOLocalMoveY (cachedCamera.orthographicSize + 10 + (Globals.isIphoneX ? Globals.iPhoneXOffset.y : 0), 0.8f).SetEase (Ease.InBounce);
				down = true;
			}
		} else {
			if (down) {
				SoundManager.instance.playSound ("clock_out", 0.8f);
				this.transform.DOLocalMoveY (cachedCamera.orthographicSize + 280 + (Globals.isIphoneX ? Globals.iPhoneXOffset.y : 0), 0.8f).SetEase (Ease.OutCubic);
				down = false;
			}
		}
	}

	public void ShowSharing (bool show, string message = "")
	{
		checkpointShare.SetActive (show);
		shareButton.SetShareMessage (message);
	}

	void Finish ()
	{
		transition.start ();
		// The loop starts 0.333 s after the transition so the two animations play one after the
		// other.
		DOVirtual.DelayedCall (0.333f, () => {
			availableLoop.start ();
		});
	}
}
