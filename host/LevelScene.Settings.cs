// Level scene, settings part: the settings pop-up (CalendarController.settingsPopupPrefab) with its
// music, sound, haptic and auto-checkpoint toggles, the hidden code keyboard (KeyboardPopup) and the
// hidden debug switch (DebugOnOff); the debug panel (SwitchDebugButtonCanvas pages); the review
// request manager; the screenshot share (ShareScreen, ShareScreenButton, the selfie button and its
// pause overlay, the trophy's and the clock's share icons made buttons); a text that follows the
// language (LanguageModify).
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class LevelScene
{
	// Screen points (pixels, origin lower left) of the settings pop-up's parts, once it is open.
	public static readonly Vector2 SettingsMusicButton = new Vector2(540f, 1250f);
	public static readonly Vector2 SettingsSoundButton = new Vector2(540f, 1080f);
	public static readonly Vector2 SettingsHapticButton = new Vector2(540f, 910f);
	public static readonly Vector2 SettingsCheckpointButton = new Vector2(540f, 740f);
	public static readonly Vector2 SettingsCloseButton = new Vector2(900f, 1350f);
	/// <summary>The pop-up's title: ten taps open the code keyboard.</summary>
	public static readonly Vector2 SettingsCodeButton = new Vector2(480f, 1450f);
	/// <summary>The pop-up's bottom line: a hold of more than 5 s opens the debug panel.</summary>
	public static readonly Vector2 SettingsDebugHold = new Vector2(540f, 520f);
	/// <summary>The calendar's settings button, in its view's bottom row (left to right: speedrun restart, settings, back, info).</summary>
	public static readonly Vector2 CalendarSettingsButton = new Vector2(300f, 150f);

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
	/// <summary>Set when the level is built, from where the selfie button is.</summary>
	public static Vector2 SelfieButtonPoint;
	public static readonly Vector2 ShareButtonPoint = new Vector2(540f, 768f);
	public static readonly Vector2 CancelShareButtonPoint = new Vector2(540f, 480f);

	public static GameObject SettingsPopupPrefab;
	public static GameObject DebugPanel;
	public static ShareScreenButton ShareButtons;
	public static LanguageModify LanguageText;

	static partial void SettingsObjects(Level level)
	{
		if (Object.FindObjectsOfType<ReviewRequestManager>(true).Length == 0) new GameObject("ReviewRequestManager").AddComponent<ReviewRequestManager>();
		DebugPanel = BuildDebugPanel();
		BuildSettingsPopup(level);
		BuildShare();
		BuildLanguageText();
		new GameObject("SettingsScreenLog").AddComponent<SettingsScreenLog>();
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
		Camera calendarCamera = controller != null ? controller.cam : null;
		float size = ViewSize(calendarCamera);
		float unit = 2f * size / Screen.height;

		GameObject go = new GameObject("PopupSettings");
		go.transform.SetParent(Prefabs.transform, false);
		go.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("settings_panel", 911f * unit, 1215f * unit);
		CalendarPopUp popup = go.AddComponent<CalendarPopUp>();
		popup.ignoreDay = true;
		GameObject background = new GameObject("PopupSettingsBackground");
		background.transform.SetParent(Prefabs.transform, false);
		SpriteRenderer dim = background.AddComponent<SpriteRenderer>();
		dim.sprite = Engine.BlankSprite("settings_background", Screen.width * unit, Screen.height * unit);
		dim.color = new Color(0f, 0f, 0f, 0.6f);
		background.AddComponent<CalendarBackground>();
		popup.backgroundPrefab = background;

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

		PopupArea(go.transform, "Title", SettingsCodeButton, 500f, 120f, size).AddComponent<KeyboardPopup>();
		PopupArea(go.transform, "Version", SettingsDebugHold, 500f, 120f, size).AddComponent<DebugOnOff>().popup = DebugPanel;
		SettingsPopupPrefab = go;
		if (controller == null) return;
		controller.settingsPopupPrefab = go;

		// The calendar's own parts the pop-up needs: the button that opens it, and the flash the codes give.
		Transform view = calendarCamera != null ? calendarCamera.transform : controller.transform;
		Transform calendar = controller.transform.parent != null ? controller.transform.parent : controller.transform;
		if (!HasChild(calendar, "SettingsButton"))
		{
			LeapDay.Button open = PopupButton(view, "SettingsButton", CalendarSettingsButton, 150f, 150f, size, controller.ShowPopUpSettings);
			Vector3 p = open.transform.localPosition;
			open.transform.localPosition = new Vector3(p.x, p.y, 10f);
		}
		if (calendar.GetComponentInChildren<CalendarScreenFlash>(true) == null)
		{
			GameObject flash = new GameObject("CalendarScreenFlash");
			flash.transform.SetParent(view, false);
			flash.transform.localPosition = new Vector3(0f, 0f, 4f);
			flash.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("calendar_flash", Screen.width * unit, Screen.height * unit);
			flash.AddComponent<CalendarScreenFlash>();
		}
	}

	/// <summary>The orthographic size a camera has once it runs (GenericCamera sets its own when it starts).</summary>
	static float ViewSize(Camera cam)
	{
		if (cam == null) return 200f;
		GenericCamera g = cam.GetComponent<GenericCamera>();
		return g != null ? 160f * ((float)Screen.height / Screen.width) / 1.5f * g.extraScaling : cam.orthographicSize;
	}

	/// <summary>Screen pixels to a position relative to the centre of a camera of this orthographic size.</summary>
	static Vector3 ViewOffset(Vector2 screen, float size)
	{
		float unit = 2f * size / Screen.height;
		return new Vector3((screen.x - Screen.width * 0.5f) * unit, (screen.y - Screen.height * 0.5f) * unit, -1f);
	}

	/// <summary>A hidden tap area: a box a tap reaches (a trigger on the UI layer: nothing in play bumps into it) and nothing drawn.</summary>
	static GameObject PopupArea(Transform parent, string name, Vector2 screen, float w, float h, float size)
	{
		float unit = 2f * size / Screen.height;
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = ViewOffset(screen, size);
		go.layer = LayerMask.NameToLayer("UI");
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w * unit, h * unit);
		box.isTrigger = true;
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
	/// ShareScreen renders the level's view through its own camera (a child of the level camera, not
	/// the main one; the play part makes it, else it is made here). ShareScreenButton sits in the
	/// level's view: the selfie button (tagged SelfieButton, which Trophy looks up) pauses and raises
	/// the pause overlay with the share and cancel buttons; the trophy's share option shares too.
	/// </summary>
	static void BuildShare()
	{
		Camera main = LevelCamera;
		float size = ViewSize(main);
		Transform view = main != null ? main.transform : null;

		if (Object.FindObjectsOfType<ShareScreen>(true).Length == 0)
		{
			GameObject shot = new GameObject("ShareCamera");
			shot.transform.SetParent(view, false);
			shot.AddComponent<Camera>().orthographic = true;
			ShareScreen share = shot.AddComponent<ShareScreen>();
			share.preview = new RenderTexture(270, 480, 0);
			share.final = new RenderTexture(1080, 1920, 0);
			share.targetRatio = new Vector2(9f, 16f);
			share.compositionOverlay = new GameObject("Overlay");
			share.compositionOverlay.transform.SetParent(shot.transform, false);
			share.compositionOverlay.SetActive(false);
		}

		GameObject go = new GameObject("ShareScreenButton");
		go.transform.SetParent(view, false);
		go.transform.localPosition = new Vector3(0f, 0f, 10f);
		ShareScreenButton buttons = go.AddComponent<ShareScreenButton>();
		ShareButtons = buttons;
		buttons.googleShare = Engine.BlankSprite("share_google", 16f, 16f);
		buttons.googleShareDown = Engine.BlankSprite("share_google_down", 16f, 16f);
		buttons.appleShare = Engine.BlankSprite("share_apple", 16f, 16f);
		buttons.appleShareDown = Engine.BlankSprite("share_apple_down", 16f, 16f);
		buttons.optionalOverlays = new List<GameObject>();

		GameObject pause = new GameObject("PauseOverlay");
		pause.transform.SetParent(go.transform, false);
		buttons.screenPauseOverlay = pause;
		buttons.shareButton = PopupButton(pause.transform, "Share", ShareButtonPoint, 300f, 150f, size, buttons.Share);
		PopupButton(pause.transform, "CancelShare", CancelShareButtonPoint, 300f, 150f, size, buttons.CancelShare);
		GameObject logo = new GameObject("Logo");
		logo.transform.SetParent(pause.transform, false);
		logo.transform.localPosition = ViewOffset(new Vector2(540f, 1500f), size);
		logo.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("share_logo", 64f, 32f);
		buttons.optionalOverlays.Add(logo);
		pause.SetActive(false);

		// The selfie button: the play part's tagged icon made tappable, or one made here.
		GameObject selfie = GameObject.FindGameObjectWithTag("SelfieButton");
		if (selfie == null)
		{
			selfie = PopupButton(go.transform, "SelfieButton", new Vector2(156f, 1824f), 115f, 115f, size, buttons.InGameSelfie).gameObject;
			selfie.tag = "SelfieButton";
		}
		else if (selfie.GetComponent<LeapDay.Button>() == null)
		{
			SpriteButton(selfie.GetComponent<SpriteRenderer>(), buttons.InGameSelfie);
		}
		selfie.GetComponent<LeapDay.Button>().inGameButton = true;
		buttons.selfieButton = selfie.GetComponent<Collider2D>();
		Vector3 fromCentre = main != null ? selfie.transform.position - main.transform.position : Vector3.zero;
		SelfieButtonPoint = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) + new Vector2(fromCentre.x, fromCentre.y) * (Screen.height / (2f * size));
		IngameCog cog = Object.FindObjectOfType<IngameCog>();
		if (cog != null) buttons.pauseButton = cog.GetComponent<Collider2D>();

		foreach (IngameUI ui in Object.FindObjectsOfType<IngameUI>(true)) if (ui.shareScreenButton == null) ui.shareScreenButton = buttons;
		// The clock's checkpoint share (shown at a bronze or silver sign) shares the cup it names.
		foreach (NewLevelClock clock in Object.FindObjectsOfType<NewLevelClock>(true))
		{
			if (clock.shareButton == null) clock.shareButton = buttons;
			if (clock.shareIcon == null || clock.shareIcon.GetComponent<LeapDay.Button>() != null) continue;
			SpriteButton(clock.shareIcon, buttons.ShareWithMessage);
		}

		// The trophy's share option (shown when the fruit count is done) shares the day.
		GameObject trophy;
		if (TilePrefabs.TryGetValue("trophy01", out trophy) && trophy.GetComponent<Trophy>() != null && trophy.GetComponent<Trophy>().fruitPercent != null)
		{
			foreach (ShareTag tag in trophy.GetComponent<Trophy>().fruitPercent.GetComponentsInChildren<ShareTag>(true))
			{
				foreach (SpriteRenderer option in tag.GetComponentsInChildren<SpriteRenderer>(true))
				{
					if (option.GetComponent<LeapDay.Button>() == null) SpriteButton(option, buttons.Share);
				}
			}
		}
	}

	/// <summary>
	/// An icon made a sprite button: a box over its sprite (a trigger on the UI layer, as PopupArea's)
	/// and LeapDay.Button calling the action.
	/// </summary>
	static LeapDay.Button SpriteButton(SpriteRenderer icon, UnityAction action)
	{
		GameObject go = icon.gameObject;
		go.layer = LayerMask.NameToLayer("UI");
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		Bounds bounds = icon.sprite != null ? icon.sprite.bounds : new Bounds(Vector3.zero, new Vector3(16f, 16f, 0f));
		box.size = new Vector2(bounds.size.x, bounds.size.y);
		box.offset = new Vector2(bounds.center.x, bounds.center.y);
		LeapDay.Button b = go.AddComponent<LeapDay.Button>();
		b.normalIcon = icon.sprite;
		b.pressedIcon = icon.sprite;
		b.myevent = new UnityEvent();
		b.myevent.AddListener(action);
		return b;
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

/// <summary>
/// The host's stand-in for the screen (nothing is drawn): prints when the share overlay or the debug
/// panel opens or closes, with the points of their buttons, so a run shows what a player would see.
/// </summary>
public class SettingsScreenLog : MonoBehaviour
{
	bool share, debug;
	GameObject page, settings;

	void LateUpdate()
	{
		GameObject open = CalendarController.instance != null ? CalendarController.instance.currentPopup : null;
		if (open != null && open != settings && open.name.StartsWith("PopupSettings"))
		{
			string s = "";
			foreach (TogglePrefs t in open.GetComponentsInChildren<TogglePrefs>())
				s += (s.Length > 0 ? ", " : "") + t.name + (t.GetComponent<LeapDay.Button>().ToggleDown ? " off" : " on");
			System.Console.WriteLine("[screen] settings: " + s + "; ten taps on the title at " + At(LevelScene.SettingsCodeButton) + " open the code keyboard");
		}
		settings = open;

		bool nowShare = LevelScene.ShareButtons != null && LevelScene.ShareButtons.IsOpen();
		if (nowShare != share)
		{
			share = nowShare;
			System.Console.WriteLine(share ? "[screen] share overlay shown: tap Share at " + At(LevelScene.ShareButtonPoint) + ", cancel at " + At(LevelScene.CancelShareButtonPoint) : "[screen] share overlay closed");
		}
		bool nowDebug = LevelScene.DebugPanel != null && LevelScene.DebugPanel.activeInHierarchy;
		GameObject nowPage = null;
		if (nowDebug) foreach (Transform t in LevelScene.DebugPanel.transform) if (t.gameObject.activeSelf) nowPage = t.gameObject;
		if (nowDebug != debug || nowPage != page)
		{
			debug = nowDebug;
			page = nowPage;
			if (!debug) { System.Console.WriteLine("[screen] debug panel closed"); return; }
			string s = "";
			foreach (SwitchDebugButtonCanvas b in page.GetComponentsInChildren<SwitchDebugButtonCanvas>())
			{
				RectTransform rt = (RectTransform)b.transform;
				s += (s.Length > 0 ? ", " : "") + b.buttonType + " at " + At(rt.position);
			}
			System.Console.WriteLine("[screen] debug panel " + page.name + " shown: " + s);
		}
	}

	static string At(Vector2 p) { return Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y); }
}
