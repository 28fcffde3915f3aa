/*
 * Button handlers for screenshot sharing and the in-game selfie pause. The Share variants set the
 * ShareScreen overlay and the optional overlays, then hand ShareScreen a message. InGameSelfie
 * swaps the player for a random selfie sprite, captures the frame, freezes time and shows the
 * pause overlay shortly after. CancelShare undoes that state, and each of the two static events
 * notifies listeners before its handler does its own work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LeapDay;
using UnityEngine;

public class ShareScreenButton : MonoBehaviour
{
	public delegate void OnPressSelfie();

	public delegate void OnCancelShare();

	public Collider2D selfieButton;

	public Collider2D pauseButton;

	public GameObject screenPauseOverlay;

	public Button shareButton;

	public Sprite appleShare;

	public Sprite appleShareDown;

	public Sprite googleShare;

	public Sprite googleShareDown;

	public List<GameObject> optionalOverlays;

	private string shareMessage = string.Empty;

	public static event OnPressSelfie onPressSelfieEvent;

	public static event OnCancelShare onCancelShareEvent;

	public void SetShareMessage(string message)
	{
		shareMessage = message;
	}

	/// <summary>
	/// An empty input falls back to "Just beat ". The result is the prefix, then the last played
	/// day as a culture-dependent short date, then a fixed suffix.
	/// </summary>
	public string CreateDefaultShareMessage(string input_message)
	{
		string text = string.Empty;
		string text2 = input_message;
		if (input_message.Length == 0)
		{
			text2 = "Just beat ";
		}
		
		text = text2 + Globals.lastPlayedDay.ToShortDateString() + " in Ralnozo's #Leapday!";
		return text;
	}

	public void Share()
	{
		ShareScreen.instance.EnableOverlay(true);
		EnableOptionals(true);
		ShareScreen.instance.ShareScreenshot(CreateDefaultShareMessage(string.Empty));
	}

	public void Share(bool enableOverlay)
	{
		ShareScreen.instance.EnableOverlay(enableOverlay);
		EnableOptionals(true);
		ShareScreen.instance.ShareScreenshot();
	}

	public void ShareWithMessage()
	{
		ShareScreen.instance.EnableOverlay(true);
		EnableOptionals(true);
		// shareMessage is inserted as the cup name, giving "Just got a X cup on " followed by the
		// date.
		ShareScreen.instance.ShareScreenshot(CreateDefaultShareMessage("Just got a " + shareMessage + " cup on "));
	}

	public void EnableOptionals(bool enabled)
	{
		for (int i = 0; i < optionalOverlays.Count; i++)
		{
			optionalOverlays[i].SetActive(enabled);
		}
	}

	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so any of the 9 taglines can be picked.
	/// </summary>
	public void ShareWithoutOptionals()
	{
		ShareScreen.instance.EnableOverlay(true);
		EnableOptionals(false);
		string text = string.Empty;
		text = "http://tinyurl.com/hvft5r7";
		string[] array = new string[9] { "OMG - can't believe how hard some of these levels are!", "Check out today's level!", "BEST. GAME. EVER.", "This is the best platformer I've EVER played!", "If you see a flying phone you can blame it on this game!", "A new level every day!", "This game will ruin your life!", "This is so much fun!", "Got something important to do today? Don't play this game." };
		string str = array[UnityEngine.Random.Range(0, array.Length)];
		str = "Download #LeapDay: " + text + " " + str;
		ShareScreen.instance.ShareScreenshot(str);
	}

	/// <summary>
	/// Does nothing while an intermission screen is open or COG presses are disabled.
	/// </summary>
	public void InGameSelfie()
	{
		if (!CanBePress())
		{
			return;
		}
		if (ShareScreenButton.onPressSelfieEvent != null)
		{
			ShareScreenButton.onPressSelfieEvent();
		}
		CharacterManager.SelfieShot randomSelfie = CharacterManager.instance.GetRandomSelfie();
		if (randomSelfie != null)
		{
			Player.instance.selfieRenderer.sprite = randomSelfie.image;
			// The player sprite is hidden only when a selfie exists; with none, the selfie sprite
			// is cleared and the player stays visible.
			Player.instance.playerRenderer.enabled = false;
		}
		else
		{
			Player.instance.selfieRenderer.sprite = null;
		}
		SoundManager.instance.playSound("camera_shutter");
		ShareScreen.instance.EnableOverlay(false);
		ShareScreen.instance.RenderLast();
		ScreenFlash.instance.flashScreen();
		// Freezing time pauses the game; CancelShare restores timeScale 1.
		Time.timeScale = 0f;
		shareButton.GetComponent<SpriteRenderer>().sprite = googleShare;
		shareButton.normalIcon = googleShare;
		shareButton.pressedIcon = googleShareDown;
		AndroidBackButton.instance.showingPauseOverlay = true;
		CalendarPopUp.inGamePopupDisplayed = true;
		Globals.canPressCOG = false;
		// DOVirtual.DelayedCall ignores time scale by default, so it still fires while timeScale
		// is 0 and shows the pause overlay 0.1 s after the capture.
		DOVirtual.DelayedCall(0.1f, delegate
		{
			screenPauseOverlay.SetActive(true);
			ShareScreen.instance.EnableOverlay(true);
		});
	}

	public bool IsOpen()
	{
		return screenPauseOverlay.activeSelf;
	}

	private bool CanBePress()
	{
		if (GameServices.isIntermisisonScreenOpen)
		{
			return false;
		}
		return Globals.canPressCOG;
	}

	/// <summary>
	/// Restores every flag InGameSelfie set, including re-enabling COG presses, shows the player
	/// sprite again and resumes time.
	/// </summary>
	public void CancelShare()
	{
		if (ShareScreenButton.onCancelShareEvent != null)
		{
			ShareScreenButton.onCancelShareEvent();
		}
		ShareScreen.instance.EnableOverlay(true);
		ShareScreen.instance.RestorePreviewCam();
		Player.instance.playerRenderer.enabled = true;
		screenPauseOverlay.SetActive(false);
		Time.timeScale = 1f;
		AndroidBackButton.instance.showingPauseOverlay = false;
		Globals.canPressCOG = true;
		CalendarPopUp.inGamePopupDisplayed = false;
		SoundManager.instance.playSound("menu_close");
	}

	/// <summary>
	/// Waits one frame before asking ShareScreen for the screenshot.
	/// </summary>
	private IEnumerator DelayedShot()
	{
		yield return null;
		ShareScreen.instance.ShareScreenshot();
	}
}
