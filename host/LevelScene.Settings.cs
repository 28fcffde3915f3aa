// Level scene, settings part: the settings pop-up (CalendarController.settingsPopupPrefab) with its
// music, sound, haptic and auto-checkpoint toggles, the hidden code keyboard (KeyboardPopup) and the
// hidden debug switch (DebugOnOff); the debug panel (SwitchDebugButtonCanvas pages); the review
// request manager; the screenshot share (ShareScreen, ShareScreenButton, the selfie button and its
// pause overlay); a text that follows the language (LanguageModify).
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class LevelScene
{
	// Screen points (pixels, origin lower left) of the settings pop-up's parts, once it is open.
	public static readonly Vector2 SettingsMusicButton = new Vector2(540f, 1300f);
	public static readonly Vector2 SettingsSoundButton = new Vector2(540f, 1100f);
	public static readonly Vector2 SettingsHapticButton = new Vector2(540f, 900f);
	public static readonly Vector2 SettingsCheckpointButton = new Vector2(540f, 700f);
	public static readonly Vector2 SettingsCloseButton = new Vector2(900f, 1560f);
	/// <summary>The pop-up's title: ten taps open the code keyboard.</summary>
	public static readonly Vector2 SettingsCodeButton = new Vector2(440f, 1560f);
	/// <summary>The pop-up's bottom line: a hold of more than 5 s opens the debug panel.</summary>
	public static readonly Vector2 SettingsDebugHold = new Vector2(540f, 480f);
	/// <summary>Where the calendar's settings button sits, if the calendar has none of its own.</summary>
	public static readonly Vector2 CalendarSettingsButton = new Vector2(120f, 1800f);

	// The debug panel (screen-pixel UI): one switch a row from the top, page arrows and close at the bottom.
	public static readonly SwitchDebugButtonCanvas.TYPE[] DebugPage1 = {
		SwitchDebugButtonCanvas.TYPE.SELNEVAN, SwitchDebugButtonCanvas.TYPE.FORCE_ADS_ON, SwitchDebugButtonCanvas.TYPE.DISPLAY_LEVEL_NAMES,
		SwitchDebugButtonCanvas.TYPE.AUTO_SCORE, SwitchDebugButtonCanvas.TYPE.BONUS_ROOM_ON, SwitchDebugButtonCanvas.TYPE.SPEEDRUN_UNLOCKED,
		SwitchDebugButtonCanvas.TYPE.HAPTIC_FEEDBACK };
	public static readonly SwitchDebugButtonCanvas.TYPE[] DebugPage2 = {
		SwitchDebugButtonCanvas.TYPE.SPEEDRUN_DEBUG_MODE, SwitchDebugButtonCanvas.TYPE.CUSTOM_LEADERBOARD, SwitchDebugButtonCanvas.TYPE.BUILTIN_LEADERBOARD,
		SwitchDebugButtonCanvas.TYPE.ENABLE_SUBSCRIPTION, SwitchDebugButtonCanvas.TYPE.FORCE_ACTIVE_VIP };
	public static readonly Vector2 DebugCloseButton = new Vector2(180f, 200f);
	public static readonly Vector2 DebugPreviousButton = new Vector2(540f, 200f);
	public static readonly Vector2 DebugNextButton = new Vector2(900f, 200f);

	/// <summary>Screen point of row i of a debug page.</summary>
	public static Vector2 DebugRow(int i) { return new Vector2(540f, 1700f - 170f * i); }

	// The share parts in the level's view (screen pixels).
	public static readonly Vector2 SelfieButtonPoint = new Vector2(156f, 1776f);
	public static readonly Vector2 ShareButtonPoint = new Vector2(540f, 768f);
	public static readonly Vector2 CancelShareButtonPoint = new Vector2(540f, 480f);

	public static GameObject SettingsPopupPrefab;
	public static GameObject DebugPanel;
	public static ShareScreenButton ShareButtons;
	public static LanguageModify LanguageText;

	static partial void SettingsObjects(Level level)
	{
		if (!ReviewRequestManager.instance) new GameObject("ReviewRequestManager").AddComponent<ReviewRequestManager>();
		DebugPanel = BuildDebugPanel();
		BuildSettingsPopup(level);
		BuildShare();
		BuildLanguageText();
	}

	// ------------------------------------------------------------------ settings pop-up
	/// <summary>
	/// The pop-up is made for the calendar's camera (the calendar places it at the camera's centre),
	/// so its parts are laid out in that camera's units from the screen points above.
	/// </summary>
	static void BuildSettingsPopup(Level level)
	{
		CalendarController controller = level != null && level.calendarMainPrefab != null
			? level.calendarMainPrefab.GetComponentInChildren<CalendarController>(true) : null;
		float size = controller != null && controller.cam != null ? controller.cam.orthographicSize : 200f;

		GameObject go = new GameObject("SettingsPopup");
		go.transform.SetParent(Prefabs.transform, false);
		CalendarPopUp popup = go.AddComponent<CalendarPopUp>();
		popup.ignoreDay = true;

		LeapDay.Button music = PopupButton(go.transform, "Music", SettingsMusicButton, 300f, 150f, size, popup.toggleMusic);
		Toggle(music, "music enabled", false);
		LeapDay.Button sounds = PopupButton(go.transform, "Sounds", SettingsSoundButton, 300f, 150f, size, popup.toggleSounds);
		Toggle(sounds, "sfx enabled", false);
		LeapDay.Button haptic = PopupButton(go.transform, "Haptic", SettingsHapticButton, 300f, 150f, size, popup.ToggleHaptic);
		Toggle(haptic, "haptic enabled", false);
		// Shown only once a checkpoint mode is stored (premium players).
		LeapDay.Button checkpoints = PopupButton(go.transform, "AutoCheckpoints", SettingsCheckpointButton, 300f, 150f, size, popup.toggleAutoCheckpoints);
		Toggle(checkpoints, PremiumCheckpoint.CHECKPOINT_MODE_KEY, true);
		PopupButton(go.transform, "Close", SettingsCloseButton, 150f, 150f, size, popup.pressedCANCEL);

		GameObject code = PopupArea(go.transform, "Title", SettingsCodeButton, 500f, 150f, size);
		code.AddComponent<KeyboardPopup>();
		GameObject hold = PopupArea(go.transform, "Version", SettingsDebugHold, 500f, 120f, size);
		hold.AddComponent<DebugOnOff>().popup = DebugPanel;

		bool hasFlash = controller != null && controller.GetComponentInChildren<CalendarScreenFlash>(true) != null;
		if (!hasFlash)
		{
			GameObject flash = new GameObject("ScreenFlash");
			flash.transform.SetParent(go.transform, false);
			flash.transform.localPosition = new Vector3(0f, 0f, -5f);
			flash.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("flash", 2f * size * 0.5625f, 2f * size);
			flash.AddComponent<CalendarScreenFlash>();
		}

		SettingsPopupPrefab = go;
		if (controller != null)
		{
			controller.settingsPopupPrefab = go;
			if (!HasChild(controller.transform, "SettingsButton"))
			{
				LeapDay.Button open = PopupButton(controller.transform, "SettingsButton", CalendarSettingsButton, 150f, 150f, size, controller.ShowPopUpSettings);
				Transform camera = controller.cam != null ? controller.cam.transform : null;
				// Placed on the calendar camera's view; it scrolls with the camera if it is the camera's child.
				if (camera != null && camera.IsChildOf(controller.transform))
				{
					open.transform.SetParent(camera, false);
					Vector3 p = open.transform.localPosition;
					open.transform.localPosition = new Vector3(p.x, p.y, 10f);
				}
			}
		}
	}

	/// <summary>Screen pixels to a position relative to the centre of a camera of this orthographic size.</summary>
	static Vector3 ViewOffset(Vector2 screen, float size)
	{
		float unit = 2f * size / Screen.height;
		return new Vector3((screen.x - Screen.width * 0.5f) * unit, (screen.y - Screen.height * 0.5f) * unit, -1f);
	}

	/// <summary>A hidden tap area: a box collider and nothing drawn.</summary>
	static GameObject PopupArea(Transform parent, string name, Vector2 screen, float w, float h, float size)
	{
		float unit = 2f * size / Screen.height;
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = ViewOffset(screen, size);
		go.AddComponent<BoxCollider2D>().size = new Vector2(w * unit, h * unit);
		return go;
	}

	/// <summary>The game's sprite button: a sprite, a box a tap reaches, LeapDay.Button calling the action.</summary>
	static LeapDay.Button PopupButton(Transform parent, string name, Vector2 screen, float w, float h, float size, UnityAction action)
	{
		float unit = 2f * size / Screen.height;
		GameObject go = PopupArea(parent, name, screen, w, h, size);
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		LeapDay.Button b = go.AddComponent<LeapDay.Button>();
		b.normalIcon = Engine.BlankSprite(name, w * unit, h * unit);
		b.pressedIcon = Engine.BlankSprite(name + "_down", w * unit, h * unit);
		sr.sprite = b.normalIcon;
		b.myevent = new UnityEvent();
		b.myevent.AddListener(action);
		return b;
	}

	/// <summary>A toggle whose icon TogglePrefs sets from the pref (1 on; pressed down = off).</summary>
	static void Toggle(LeapDay.Button b, string pref, bool disableIfNoPref)
	{
		b.toggle = true;
		b.toggleIcon = Engine.BlankSprite(b.name + "_off", 1f, 1f);
		TogglePrefs t = b.gameObject.AddComponent<TogglePrefs>();
		t.pref_name = pref;
		t.disableIfNoPref = disableIfNoPref;
	}

	static bool HasChild(Transform t, string name)
	{
		foreach (Transform c in t.GetComponentsInChildren<Transform>(true)) if (c.name == name) return true;
		return false;
	}

	// ------------------------------------------------------------------ debug panel
	/// <summary>Two pages of switches in screen pixels; the panel starts hidden (DebugOnOff opens it).</summary>
	static GameObject BuildDebugPanel()
	{
		GameObject panel = Engine.CreateUIObject("DebugPanel", null, 540f, 960f, 1080f, 1920f);
		GameObject page1 = Engine.CreateUIObject("Page1", panel.transform, 540f, 960f, 1080f, 1920f);
		GameObject page2 = Engine.CreateUIObject("Page2", panel.transform, 540f, 960f, 1080f, 1920f);
		for (int i = 0; i < DebugPage1.Length; i++) DebugSwitch(page1.transform, DebugPage1[i], DebugRow(i), null, null);
		for (int i = 0; i < DebugPage2.Length; i++) DebugSwitch(page2.transform, DebugPage2[i], DebugRow(i), null, null);
		DebugSwitch(page1.transform, SwitchDebugButtonCanvas.TYPE.CLOSE_BUTTON, DebugCloseButton, panel, null);
		DebugSwitch(page2.transform, SwitchDebugButtonCanvas.TYPE.CLOSE_BUTTON, DebugCloseButton, panel, null);
		DebugSwitch(page1.transform, SwitchDebugButtonCanvas.TYPE.NEXT_BUTTON, DebugNextButton, page1, page2);
		DebugSwitch(page2.transform, SwitchDebugButtonCanvas.TYPE.PREVIOUS_BUTTON, DebugPreviousButton, page2, page1);
		page2.SetActive(false);
		panel.SetActive(false);
		return panel;
	}

	static void DebugSwitch(Transform page, SwitchDebugButtonCanvas.TYPE type, Vector2 at, GameObject popup, GameObject target)
	{
		GameObject go = Engine.CreateUIObject(type.ToString(), page, at.x, at.y, type.ToString().EndsWith("_BUTTON") ? 300f : 700f, 140f);
		go.AddComponent<Image>();
		go.AddComponent<Button>();
		SwitchDebugButtonCanvas s = go.AddComponent<SwitchDebugButtonCanvas>();
		s.buttonType = type;
		s.buttonOn = Engine.BlankSprite(type + "_on", 1f, 1f);
		s.buttonOff = Engine.BlankSprite(type + "_off", 1f, 1f);
		s.popup = popup;
		s.targetDirectionalButton = target;
	}

	// ------------------------------------------------------------------ share
	/// <summary>
	/// ShareScreen renders the level's view through its own camera (a child of the level camera,
	/// not the main one); the selfie button (tagged SelfieButton, which Trophy looks up) pauses and
	/// raises the pause overlay with the share and cancel buttons.
	/// </summary>
	static void BuildShare()
	{
		Camera main = LevelCamera;
		float size = main != null ? main.orthographicSize : 200f;
		Transform view = main != null ? main.transform : null;

		GameObject shot = new GameObject("ShareCamera");
		shot.transform.SetParent(view, false);
		Camera cam = shot.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = size;
		ShareScreen share = shot.AddComponent<ShareScreen>();
		share.preview = new RenderTexture(540, 960, 24);
		share.final = new RenderTexture(1080, 1920, 24);
		share.targetRatio = new Vector2(9f, 16f);
		GameObject overlay = new GameObject("CompositionOverlay");
		overlay.transform.SetParent(shot.transform, false);
		overlay.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("composition_overlay", 2f * size * 0.5625f, 2f * size);
		share.compositionOverlay = overlay;

		GameObject go = new GameObject("ShareScreenButton");
		go.transform.SetParent(view, false);
		go.transform.localPosition = new Vector3(0f, 0f, 10f);
		ShareScreenButton buttons = go.AddComponent<ShareScreenButton>();
		ShareButtons = buttons;
		buttons.googleShare = Engine.BlankSprite("share_google", 1f, 1f);
		buttons.googleShareDown = Engine.BlankSprite("share_google_down", 1f, 1f);
		buttons.appleShare = Engine.BlankSprite("share_apple", 1f, 1f);
		buttons.appleShareDown = Engine.BlankSprite("share_apple_down", 1f, 1f);
		buttons.optionalOverlays = new System.Collections.Generic.List<GameObject>();

		GameObject pause = new GameObject("PauseOverlay");
		pause.transform.SetParent(go.transform, false);
		buttons.screenPauseOverlay = pause;
		buttons.shareButton = PopupButton(pause.transform, "Share", ShareButtonPoint, 300f, 150f, size, buttons.Share);
		PopupButton(pause.transform, "CancelShare", CancelShareButtonPoint, 300f, 150f, size, buttons.CancelShare);
		GameObject logo = new GameObject("Logo");
		logo.transform.SetParent(pause.transform, false);
		logo.transform.localPosition = ViewOffset(new Vector2(540f, 1500f), size);
		logo.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("share_logo", 1f, 1f);
		buttons.optionalOverlays.Add(logo);
		pause.SetActive(false);

		if (GameObject.FindGameObjectWithTag("SelfieButton") == null)
		{
			LeapDay.Button selfie = PopupButton(go.transform, "SelfieButton", SelfieButtonPoint, 150f, 150f, size, buttons.InGameSelfie);
			selfie.gameObject.tag = "SelfieButton";
			selfie.inGameButton = true;
		}
		GameObject tagged = GameObject.FindGameObjectWithTag("SelfieButton");
		if (tagged != null) buttons.selfieButton = tagged.GetComponent<Collider2D>();
		IngameCog cog = Object.FindObjectOfType<IngameCog>();
		if (cog != null) buttons.pauseButton = cog.GetComponent<Collider2D>();

		foreach (IngameUI ui in Object.FindObjectsOfType<IngameUI>(true)) if (ui.shareScreenButton == null) ui.shareScreenButton = buttons;
		foreach (NewLevelClock clock in Object.FindObjectsOfType<NewLevelClock>(true)) if (clock.shareButton == null) clock.shareButton = buttons;
	}

	// ------------------------------------------------------------------ language
	/// <summary>A title text whose size and place LanguageModify fits to the language.</summary>
	static void BuildLanguageText()
	{
		GameObject go = Engine.CreateUIObject("LanguageText", null, 540f, 1850f, 600f, 80f);
		Text text = go.AddComponent<Text>();
		text.fontSize = 40;
		LanguageModify modify = go.AddComponent<LanguageModify>();
		modify.modifiers = new LanguageModify.LanguageModifier[] {
			Language(Languages.Language.SPANISH, 34, null),
			Language(Languages.Language.RUSSIAN, 30, new Vector3(0f, -10f, 0f)),
			Language(Languages.Language.CHINESE, 48, null) };
		LanguageText = modify;
	}

	static LanguageModify.LanguageModifier Language(Languages.Language language, int fontSize, Vector3? position)
	{
		LanguageModify.LanguageModifier m = new LanguageModify.LanguageModifier();
		m.targetLanguage = language;
		m.modifier.changeFontSize = true;
		m.modifier.newFontSize = fontSize;
		m.modifier.changePosition = position.HasValue;
		if (position.HasValue) m.modifier.newPosition = position.Value;
		return m;
	}
}
