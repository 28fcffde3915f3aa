// Level scene, calendar part: the pause cog and the level's tile transition (IngameCog and its
// TweenAnimatedElement on the level camera), the clock (NewLevelClock), the TV of the tom_tv chunk
// (Tv on the tv01 tile), the date sign at the start (StartingChunkDate), and the calendar prefab
// (Level.calendarMainPrefab): CalendarController with its own camera, the months (Calendar,
// MonthCanvas, CalendarDay tiles, CalendarProgressBar, the character button), the year arrows
// (CalendarArrow), the day pop-ups (CalendarPopUp: normal, unlock, restart, each with its leaderboard
// buttons; info, the present with CalendarBigGift, the checkpoint mode) and the character screen
// (CharacterSelector, VIPCharacterCanvas).
using System;
using System.Collections.Generic;
using GAF.Core;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Layout: the calendar is instantiated at IngameCog.calendarPosition; under its root the controller
/// sits 1008 units to the right and the camera at 1120 (the x CalendarController gives the camera
/// after a year change), so camera and months share the x of the months (56 * 2 in the controller).
/// The camera is a GenericCamera (orthographic size 160 at a 1.5 screen ratio, about 189.6 here), its
/// depth above the level camera's, so taps reach the calendar while it is open. Every point below is
/// in screen pixels (1080x1920, origin lower left) for the first month shown, which the controller
/// places at the last played day's month.
/// </summary>
public static partial class LevelScene
{
	/// <summary>The orthographic size GenericCamera gives a camera on this screen (the level's and the calendar's).</summary>
	public const float CalendarViewSize = 160f * (1920f / 1080f) / 1.5f;
	/// <summary>Screen pixels per world unit under such a camera.</summary>
	public const float CalendarUnit = 1920f / (2f * CalendarViewSize);

	// The level's view
	public static readonly Vector2 CalendarCog = new Vector2(60f, 1860f);
	// The calendar's view
	public static readonly Vector2 CalendarBack = new Vector2(540f, 150f);
	public static readonly Vector2 CalendarInfo = new Vector2(960f, 150f);
	public static readonly Vector2 CalendarCharacters = MonthPoint(84f, 112f);
	public static readonly Vector2 CalendarNoAds = MonthPoint(NO_ADS_X, TOP_BUTTONS_Y);
	public static readonly Vector2 CalendarVIP = MonthPoint(VIP_X, TOP_BUTTONS_Y);
	// A day pop-up (the unlock pop-up's UNLOCK and the normal pop-up's OK share a place)
	public static readonly Vector2 PopupOK = new Vector2(540f, 640f);
	public static readonly Vector2 PopupUnlock = new Vector2(540f, 640f);
	public static readonly Vector2 PopupContinue = new Vector2(330f, 640f);
	public static readonly Vector2 PopupReset = new Vector2(750f, 640f);
	public static readonly Vector2 PopupCancel = new Vector2(900f, 1350f);
	// A day pop-up's leaderboards, below its buttons: the local board (with the custom leaderboard on)
	// and the day's board through the sign-in service (on the days that have one)
	public static readonly Vector2 PopupLeaderboard = new Vector2(340f, 450f);
	public static readonly Vector2 PopupDayLeaderboard = new Vector2(740f, 450f);
	public static readonly Vector2 InfoRestore = new Vector2(540f, 900f);
	public static readonly Vector2 InfoPrivacy = new Vector2(540f, 760f);
	public static readonly Vector2 InfoDeveloper = new Vector2(540f, 620f);
	public static readonly Vector2 PresentGift = new Vector2(540f, 960f);
	public static readonly Vector2 PresentOK = new Vector2(540f, 500f);
	public static readonly Vector2 CheckpointModeFree = new Vector2(540f, 1100f);
	public static readonly Vector2 CheckpointModeAuto = new Vector2(540f, 900f);
	public static readonly Vector2 CheckpointModeFruit = new Vector2(540f, 700f);
	// The character screen (OK, Buy and the special character's button share a place; one shows)
	public static readonly Vector2 CharacterLeft = new Vector2(150f, 1100f);
	public static readonly Vector2 CharacterRight = new Vector2(930f, 1100f);
	public static readonly Vector2 CharacterOK = new Vector2(330f, 640f);
	public static readonly Vector2 CharacterBuy = new Vector2(330f, 640f);
	public static readonly Vector2 CharacterCancel = new Vector2(750f, 640f);
	public static readonly Vector2 CharacterGetApp = new Vector2(540f, 480f);
	public static readonly Vector2 CharacterSubscribe = new Vector2(540f, 330f);

	/// <summary>The calendar prefab (Level.calendarMainPrefab) of the scene built last.</summary>
	public static GameObject CalendarPrefab;

	// Month layout (local to a month): the day grid's top left cell, the cell size
	const float GRID_LEFT = -84f, GRID_TOP = 75f, CELL_W = 28f, CELL_H = 35f;
	// The first month's centre relative to the calendar camera
	const float MONTH_Y = -10f, CAMERA_Y = 5f;
	// The month's no-ads and VIP buttons, above its cups bar (local to a month)
	const float NO_ADS_X = -60f, VIP_X = 60f, TOP_BUTTONS_Y = 185f;

	/// <summary>Screen point of a day's tile, for a day of the month the calendar shows first.</summary>
	public static Vector2 CalendarDayPoint(DateTime day)
	{
		int first = ((int)new DateTime(day.Year, day.Month, 1).DayOfWeek + 6) % 7;
		int index = first + day.Day - 1;
		return MonthPoint(GRID_LEFT + (index % 7) * CELL_W, GRID_TOP - (index / 7) * CELL_H);
	}

	static Vector2 MonthPoint(float x, float y)
	{
		return new Vector2(540f + x * CalendarUnit, 960f + (y + MONTH_Y - CAMERA_Y) * CalendarUnit);
	}

	static partial void CalendarObjects(Level level)
	{
		IngameCog cog = CalendarKit.LevelViewParts();
		CalendarKit.TvAndSign(level);
		if (PlayerObject != null && PlayerObject.GetComponent<SpecialCharactersController>() == null)
		{
			PlayerObject.gameObject.AddComponent<SpecialCharactersController>();
		}
		CalendarPrefab = CalendarKit.CalendarMain(cog.calendarPosition);
		level.calendarMainPrefab = CalendarPrefab;
		new GameObject("CalendarScreenLog").AddComponent<CalendarScreenLog>();
	}

	/// <summary>The calendar's builders (a class of their own, so their names stay apart from the other parts').</summary>
	static class CalendarKit
	{
		static float U { get { return CalendarUnit; } }

		/// <summary>A camera-centred point (world units) for a screen point.</summary>
		static Vector3 View(Vector2 screen, float z = 0f)
		{
			return new Vector3((screen.x - 540f) / U, (screen.y - 960f) / U, z);
		}

		static Sprite Blank(string name, float w = 16f, float h = 16f) { return Engine.BlankSprite(name, w, h); }

		static Sprite[] Frames(string name, int count, float w = 16f, float h = 16f)
		{
			Sprite[] s = new Sprite[count];
			for (int i = 0; i < count; i++) s[i] = Blank(name + "_" + i, w, h);
			return s;
		}

		static GameObject Node(Transform parent, string name, Vector3 local)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.transform.localPosition = local;
			return go;
		}

		static SpriteRenderer Sprite(Transform parent, string name, Vector3 local, float w = 16f, float h = 16f)
		{
			SpriteRenderer sr = Node(parent, name, local).AddComponent<SpriteRenderer>();
			sr.sprite = Blank(name, w, h);
			return sr;
		}

		/// <summary>A prefab under the scene's inactive holder.</summary>
		static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(Prefabs.transform, false);
			return go;
		}

		static GameObject SpritePrefab(string name, float w = 16f, float h = 16f)
		{
			GameObject go = Prefab(name);
			go.AddComponent<SpriteRenderer>().sprite = Blank(name, w, h);
			return go;
		}

		/// <summary>A frame animation that also runs while the game is paused (the calendar stops time).</summary>
		static AnimatedElement Anim(GameObject go, string name, int frames, bool looping, bool started)
		{
			if (go.GetComponent<SpriteRenderer>() == null) go.AddComponent<SpriteRenderer>().sprite = Blank(name);
			AnimatedElement ae = go.AddComponent<AnimatedElement>();
			ae.animationSprites = new List<Sprite>(Frames(name, frames));
			ae.animationFPS = 20;
			ae.looping = looping;
			ae.started = started;
			ae.useRealTime = true;
			ae.useNormalUpdateWhenTimeScaleZero = true;
			return ae;
		}

		static NumberComponent Number(GameObject go, int leadingZeros = 0)
		{
			NumberComponent nc = go.AddComponent<NumberComponent>();
			nc.digitPrefab = SpritePrefab("digit", 8f, 12f);
			nc.digits = Frames("digit", 10, 8f, 12f);
			nc.leadingZeros = leadingZeros;
			return nc;
		}

		static Text Label(Transform parent, string name, Vector3 local, string text)
		{
			Text t = Node(parent, name, local).AddComponent<Text>();
			t.text = text;
			return t;
		}

		/// <summary>The game's sprite button: a sprite, a box a tap reaches, LeapDay.Button raising its event.</summary>
		static LeapDay.Button Button(Transform parent, string name, Vector3 local, float w, float h, UnityAction action)
		{
			GameObject go = Node(parent, name, local);
			go.layer = LayerMask.NameToLayer("UI");
			SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
			LeapDay.Button b = go.AddComponent<LeapDay.Button>();
			b.normalIcon = Blank(name, w, h);
			b.pressedIcon = Blank(name + "_down", w, h);
			sr.sprite = b.normalIcon;
			b.myevent = new UnityEvent();
			b.myevent.AddListener(action);
			return b;
		}

		/// <summary>A button placed at a screen point of a camera-centred pop-up (60 x 30 units unless given).</summary>
		static LeapDay.Button PopupButton(Transform popup, string name, Vector2 screen, UnityAction action, float w = 60f, float h = 30f)
		{
			return Button(popup, name, View(screen, -1f), w, h, action);
		}

		// ---------------------------------------------------------- level view
		/// <summary>
		/// On the level camera: the tile transition that opens the level (it plays backwards on start
		/// and, when done, lets the cog be pressed) and that the cog plays forwards before the calendar
		/// opens; the cog; the clock (tagged Clock, above the view until a checkpoint sign lowers it);
		/// the flash the calendar's midnight refresh asks the main camera for.
		/// </summary>
		public static IngameCog LevelViewParts()
		{
			Transform cam = LevelCamera.transform;

			GameObject tiles = Node(cam, "Transition", new Vector3(0f, 0f, 5f));
			TweenAnimatedElement transition = tiles.AddComponent<TweenAnimatedElement>();
			transition.animationSprites = new List<Sprite>(Frames("transition_tile", 8, 64f, 64f));
			transition.transitionPrefab = SpritePrefab("TransitionTile", 64f, 64f);
			transition.objectsToUpdate = new List<GameObject>();
			transition.doFadeOnStart = true;
			transition.destroyOnComplete = true;
			transition.OnComplete = new UnityEvent();

			Vector3 cogAt = View(CalendarCog, 10f);
			GameObject cog = Node(cam, "IngameCog", cogAt);
			cog.layer = LayerMask.NameToLayer("UI");
			cog.AddComponent<SpriteRenderer>().sprite = Blank("cog", 24f, 24f);
			cog.AddComponent<BoxCollider2D>().size = new Vector2(24f, 24f);
			IngameCog ingameCog = cog.AddComponent<IngameCog>();
			ingameCog.fadeoutObject = transition;

			GameObject clockGo = Node(cam, "NewLevelClock", new Vector3(0f, CalendarViewSize + 280f, 10f));
			clockGo.tag = "Clock";
			NewLevelClock clock = clockGo.AddComponent<NewLevelClock>();
			clock.hours = Number(Node(clockGo.transform, "Hours", new Vector3(-30f, -20f, 0f)), 2);
			clock.minutes = Number(Node(clockGo.transform, "Minutes", new Vector3(0f, -20f, 0f)), 2);
			clock.seconds = Number(Node(clockGo.transform, "Seconds", new Vector3(30f, -20f, 0f)), 2);
			clock.transition = Anim(Node(clockGo.transform, "Transition", new Vector3(0f, -20f, 0f)), "clock_transition", 6, false, false);
			clock.availableLoop = Anim(Node(clockGo.transform, "Available", new Vector3(0f, -20f, 0f)), "clock_available", 4, true, false);
			clock.checkpointShare = Node(clockGo.transform, "CheckpointShare", new Vector3(0f, -50f, 0f));
			clock.appleShare = Blank("share_apple");
			clock.googleShare = Blank("share_google");
			clock.shareIcon = Sprite(clock.checkpointShare.transform, "ShareIcon", Vector3.zero);
			clock.checkpointShare.SetActive(false);
			clock.selfieButton = Sprite(clockGo.transform, "Selfie", new Vector3(60f, -20f, 0f)).gameObject;

			GameObject flash = Node(cam, "LocalScreenFlash", new Vector3(0f, 0f, 9f));
			LocalScreenFlash lsf = cam.gameObject.AddComponent<LocalScreenFlash>();
			lsf.sr = flash.AddComponent<SpriteRenderer>();
			lsf.sr.sprite = Blank("local_flash", 2f * CalendarViewSize * 0.5625f, 2f * CalendarViewSize);
			lsf.sr.enabled = false;
			return ingameCog;
		}

		// ---------------------------------------------------------- level pieces
		/// <summary>The TV the tom_tv chunk places (tile tv01): one channel a theme, named by its prefix; and the start's date sign.</summary>
		public static void TvAndSign(Level level)
		{
			GameObject tv = MakePrefab("tv01");
			Tv t = tv.AddComponent<Tv>();
			t.channels = new List<Tv.Channel>();
			foreach (Level.Theme theme in Enum.GetValues(typeof(Level.Theme)))
			{
				Tv.Channel channel = new Tv.Channel();
				channel.name = level.GetThemePrefix(theme);
				channel.image = Blank("tv_" + channel.name);
				if (t.channels.Find(c => c.name == channel.name) == null) t.channels.Add(channel);
			}
			t.screen = Sprite(tv.transform, "Screen", new Vector3(8f, -8f, -0.1f));
			t.anim = Anim(t.screen.gameObject, "tv_screen", 2, true, true);
			t.tomorrowSprite = Blank("tv_tomorrow");
			t.offAnim = Frames("tv_off", 3);
			t.flicker = Sprite(tv.transform, "Flicker", new Vector3(8f, -8f, -0.2f));
			t.playerRenderer = Sprite(tv.transform, "Player", new Vector3(8f, -24f, -0.1f));
			Anim(t.playerRenderer.gameObject, "tv_player", 4, true, false);
			SetTilePrefab(tv);
			level.tilePrefabs.Add(tv);

			GameObject sign = new GameObject("StartingChunkDate");
			sign.transform.position = new Vector3(level.playerStartOffset.x + 48f, level.playerStartOffset.y + 40f, 1f);
			NumberComponent number = Number(sign);
			StartingChunkDate date = sign.AddComponent<StartingChunkDate>();
			date.number = number;
			date.renderer = Sprite(sign.transform, "Month", new Vector3(0f, 16f, 0f), 32f, 12f);
			date.monthCanvas = MonthNames(sign.transform, new Vector3(0f, 16f, 0f));
		}

		/// <summary>A MonthCanvas with its twelve names (one shows at a time).</summary>
		static MonthCanvas MonthNames(Transform parent, Vector3 local)
		{
			GameObject go = Node(parent, "MonthCanvas", local);
			MonthCanvas mc = go.AddComponent<MonthCanvas>();
			mc.parentGO = go;
			mc.monthNames = new GameObject[12];
			for (int i = 0; i < 12; i++)
			{
				mc.monthNames[i] = Label(go.transform, "Month" + (i + 1), Vector3.zero, new DateTime(2000, i + 1, 1).ToString("MMMM").ToUpperInvariant()).gameObject;
				mc.monthNames[i].SetActive(false);
			}
			return mc;
		}

		// ---------------------------------------------------------- calendar
		/// <summary>The calendar prefab; opensAt is where IngameCog instantiates it.</summary>
		public static GameObject CalendarMain(Vector3 opensAt)
		{
			GameObject root = Prefab("CalendarMain");

			GameObject controllerGo = Node(root.transform, "CalendarController", new Vector3(1008f, 0f, 0f));
			CalendarController controller = controllerGo.AddComponent<CalendarController>();

			GameObject camGo = Node(root.transform, "CalendarCamera", new Vector3(1120f, CAMERA_Y, -10f));
			Camera cam = camGo.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = CalendarViewSize;
			cam.depth = 1f;
			camGo.AddComponent<GenericCamera>();
			controller.cam = cam;

			// The fade the controller looks up (FindObjectOfType<Fade>): clear until the calendar closes.
			GameObject fade = Node(camGo.transform, "Fade", new Vector3(0f, 0f, 5f));
			SpriteRenderer fadeSr = fade.AddComponent<SpriteRenderer>();
			fadeSr.sprite = Blank("fade", 2f * CalendarViewSize * 0.5625f, 2f * CalendarViewSize);
			fadeSr.color = new Color(0f, 0f, 0f, 0f);
			fade.AddComponent<Fade>().loadingGraphic = SpritePrefab("loading", 32f, 32f);

			Button(camGo.transform, "BackToLevel", View(CalendarBack, 10f), 60f, 30f, BackToLevel);
			Button(camGo.transform, "InfoButton", View(CalendarInfo, 10f), 30f, 30f, controller.showPopUpInfo);

			controller.playerPrefsLoader = Node(root.transform, "PlayerPrefsLoader", Vector3.zero);
			controller.playerPrefsLoader.AddComponent<LoadPlayerPrefs>();

			controller.monthPrefab = Month();
			controller.arrowUpPrefab = Arrow("ArrowUp", false);
			controller.arrowDownPrefab = Arrow("ArrowDown", true);
			controller.normalPopupPrefab = DayPopup("PopupNormal", PopupKind.NORMAL);
			controller.unlockPopupPrefab = DayPopup("PopupUnlock", PopupKind.UNLOCK);
			controller.restartPopupPrefab = DayPopup("PopupRestart", PopupKind.RESTART);
			controller.infoPopupPrefab = InfoPopup();
			controller.yellowPopupPrefab = PresentPopup();
			controller.characterSelectPopupPrefab = CharacterScreen();
			controller.checkpointPopupPrefab = CheckpointModePopup(opensAt + camGo.transform.localPosition);
			return root;
		}

		/// <summary>The back button's event: the controller's return with the cog's sound (goBackToLevel(true)).</summary>
		static void BackToLevel()
		{
			if (CalendarController.instance != null) CalendarController.instance.goBackToLevel(true);
		}

		/// <summary>The pop-ups' background: a dimming sprite that fades in and, when the pop-up goes, out.</summary>
		static GameObject Background(string name)
		{
			GameObject go = SpritePrefab(name, 2f * CalendarViewSize * 0.5625f, 2f * CalendarViewSize);
			go.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0.6f);
			go.AddComponent<CalendarBackground>();
			return go;
		}

		/// <summary>One month: its background, name, the character button, the progress bar and the day tile prefabs.</summary>
		static GameObject Month()
		{
			GameObject go = SpritePrefab("Month", 224f, 370f);
			Calendar cal = go.AddComponent<Calendar>();
			cal.dayPrefab = DayTile();
			cal.dayNotAvailable = SpritePrefab("DayNotAvailable", 26f, 33f);
			cal.firstDayMarker = SpritePrefab("FirstDayMarker", 26f, 33f);
			cal.selectedDayObject = Node(go.transform, "SelectedDay", Vector3.zero);
			Anim(cal.selectedDayObject, "selected_day", 4, true, true);
			cal.selectedDayObject.SetActive(false);
			cal.monthNameSpriteRenderer = Sprite(go.transform, "MonthName", new Vector3(-30f, 112f, -1f), 80f, 14f);
			cal.monthNameSprites = Frames("month_name", 12, 80f, 14f);
			cal.monthCanvas = MonthNames(go.transform, new Vector3(-30f, 112f, -1f));
			cal.startPointTopLeftLocal = new Vector3(GRID_LEFT, GRID_TOP, 0f);
			cal.dayDateSprites = Frames("day_number", 32, 12f, 10f);
			cal.unlockedDay = Blank("day_unlocked", 26f, 33f);
			cal.lockedDay = Blank("day_locked", 26f, 33f);
			cal.unlockedColor = Color.white;
			cal.lockedColor = new Color(0.6f, 0.6f, 0.6f, 1f);
			cal.unavailableColor = new Color(1f, 1f, 1f, 0.3f);
			cal.noPrize = Blank("prize_none");
			cal.prizeBronze = Blank("prize_bronze");
			cal.prizeSilver = Blank("prize_silver");
			cal.prizeGold = Blank("prize_gold");
			cal.prizeFruit = Blank("prize_fruit");
			cal.progressBar = ProgressBar(go.transform);

			LeapDay.Button chars = Button(go.transform, "CharacterButton", new Vector3(84f, 112f, -1f), 30f, 30f, cal.DisplayCharacterSelect);
			chars.gameObject.AddComponent<CharSelectButton>().characterRenderer = Sprite(chars.transform, "Character", new Vector3(0f, 0f, -0.1f));

			// above the cups bar: the one-time remove-ads purchase (gone once ads are removed) and the VIP offer (gone while subscribed)
			Button(go.transform, "NoAdsButton", new Vector3(NO_ADS_X, TOP_BUTTONS_Y, -1f), 40f, 24f, cal.PressNewNoAdsButton).showOnlyWithNoPremium = true;
			Button(go.transform, "VIPButton", new Vector3(VIP_X, TOP_BUTTONS_Y, -1f), 40f, 24f, cal.PressVIPSubscriptionButton).showOnlyWhenSubscriptionNotActive = true;
			return go;
		}

		/// <summary>A day tile: its background, the date, the prize (which also plays the cup won), a box a tap reaches.</summary>
		static GameObject DayTile()
		{
			GameObject go = SpritePrefab("Day", 26f, 33f);
			go.layer = LayerMask.NameToLayer("UI");
			go.AddComponent<BoxCollider2D>().size = new Vector2(26f, 33f);
			CalendarDay day = go.AddComponent<CalendarDay>();
			day.startDay = Blank("day_start", 26f, 33f);
			day.unlockedDay = Blank("day_unlocked", 26f, 33f);
			day.lockedDay = Blank("day_locked", 26f, 33f);
			day.emptyDay = Blank("day_empty", 26f, 33f);
			day.daySpriteRenderer = Sprite(go.transform, "Date", new Vector3(-6f, 10f, -0.1f), 12f, 10f);
			GameObject prize = Node(go.transform, "Prize", new Vector3(0f, -4f, -0.2f));
			prize.AddComponent<SpriteRenderer>();
			Anim(prize, "prize", 0, false, false);
			day.prizeAnimObject = prize;
			day.bronzeAchieved = Frames("bronze_achieved", 4);
			day.silverAchieved = Frames("silver_achieved", 4);
			day.goldAchieved = Frames("gold_achieved", 4);
			day.fruitAchieved = Frames("fruit_achieved", 4);
			day.calendarAssetsHolder = ScriptableObject.CreateInstance<CalendarAssetsHolder>();
			day.calendarAssetsHolder.unlockedDaySprite = day.unlockedDay;
			day.calendarAssetsHolder.lockedDaySprite = day.lockedDay;
			return go;
		}

		/// <summary>The cups bar above the grid: fill (one unit wide at scale 1), ticker, numbers, the four cups and the gift.</summary>
		static CalendarProgressBar ProgressBar(Transform month)
		{
			GameObject go = Node(month, "ProgressBar", new Vector3(0f, 150f, -1f));
			CalendarProgressBar bar = go.AddComponent<CalendarProgressBar>();
			bar.progressFillObject = Sprite(go.transform, "Fill", new Vector3(-66.5f, 0f, 0f), 1f, 6f).gameObject;
			bar.progressFillObject.transform.localScale = new Vector3(0f, 1f, 1f);
			bar.progressTickerObject = Sprite(go.transform, "Ticker", new Vector3(-66.5f, 0f, -0.1f), 8f, 10f).gameObject;
			bar.inactiveObject = Sprite(go.transform, "Inactive", Vector3.zero, 133f, 10f).gameObject;
			bar.inactiveObject.SetActive(false);
			bar.leftNumber = Number(Node(go.transform, "Left", new Vector3(-80f, 0f, 0f)));
			bar.rightNumber = Number(Node(go.transform, "Right", new Vector3(80f, 0f, 0f)));
			bar.giftAnimation = Anim(Node(go.transform, "Gift", new Vector3(80f, 12f, -0.2f)), "gift", 6, false, false);
			bar.bronzeCupAnim = Cup(go.transform, "CupBronze");
			bar.silverCupAnim = Cup(go.transform, "CupSilver");
			bar.goldCupAnim = Cup(go.transform, "CupGold");
			bar.fruitCupAnim = Cup(go.transform, "CupFruit");
			bar.emptyCup = Sprite(go.transform, "EmptyCup", new Vector3(-96f, 0f, 0f)).gameObject;
			bar.sounds = new string[] { "tick", "ping" };
			bar.levelBarText = Label(go.transform, "LevelText", new Vector3(0f, 12f, 0f), "");
			return bar;
		}

		static TinyCupAnim Cup(Transform bar, string name)
		{
			GameObject go = Node(bar, name, new Vector3(-96f, 0f, -0.1f));
			TinyCupAnim cup = go.AddComponent<TinyCupAnim>();
			cup.animatedOverlay = Anim(Node(go.transform, "Overlay", Vector3.zero), name + "_overlay", 3, false, false);
			cup.animatedCup = Anim(Node(go.transform, "Cup", Vector3.zero), name + "_cup", 3, false, false);
			go.SetActive(false);
			return cup;
		}

		/// <summary>A year arrow: its sprite, a box a tap reaches, the year's digits.</summary>
		static GameObject Arrow(string name, bool down)
		{
			GameObject go = SpritePrefab(name, 60f, 30f);
			go.layer = LayerMask.NameToLayer("UI");
			go.AddComponent<BoxCollider2D>().size = new Vector2(60f, 30f);
			CalendarArrow arrow = go.AddComponent<CalendarArrow>();
			arrow.arrowDown = down;
			arrow.yearPrefab = Node(go.transform, "Year", new Vector3(0f, down ? -20f : 20f, -0.1f));
			Number(arrow.yearPrefab);
			return go;
		}

		enum PopupKind { NORMAL, UNLOCK, RESTART }

		/// <summary>The pop-up's panel, shared by every kind: its sprite, background, the day's name and number, the prize.</summary>
		static CalendarPopUp PopupPanel(string name)
		{
			GameObject go = Prefab(name);
			go.AddComponent<SpriteRenderer>().sprite = Blank(name + "_panel", 180f, 240f);
			CalendarPopUp popup = go.AddComponent<CalendarPopUp>();
			popup.backgroundPrefab = Background(name + "Background");
			popup.color = Color.white;
			return popup;
		}

		static GameObject DayPopup(string name, PopupKind kind)
		{
			CalendarPopUp popup = PopupPanel(name);
			Transform t = popup.transform;
			// indexed by the prize's value: NONE, BROWN (bronze), SILVER, GOLD, FRUIT, LOCKED
			popup.prizes = new Sprite[] { Blank("popup_prize_none"), Blank("popup_prize_bronze"), Blank("popup_prize_silver"),
				Blank("popup_prize_gold"), Blank("popup_prize_fruit"), Blank("popup_prize_locked") };
			popup.days = Frames("popup_day_name", 7, 60f, 14f);
			popup.daySpriteRenderer = Sprite(t, "DayName", new Vector3(0f, 100f, -1f), 60f, 14f);
			popup.dayNumberObject = Node(t, "DayNumber", new Vector3(0f, 70f, -1f));
			Number(popup.dayNumberObject);
			popup.prizeRenderer = Sprite(t, "Prize", new Vector3(0f, 10f, -1f), 40f, 40f);
			popup.canvas = DayNames(t);

			if (kind == PopupKind.NORMAL)
			{
				PopupButton(t, "OK", PopupOK, popup.pressedOK);
			}
			else if (kind == PopupKind.UNLOCK)
			{
				PopupButton(t, "UnlockAndPlay", PopupUnlock, popup.pressedUNLOCKANDPLAY);
			}
			else
			{
				PopupButton(t, "OK", PopupContinue, popup.pressedOK);
				PopupButton(t, "Reset", PopupReset, popup.pressedRESET);
			}
			PopupButton(t, "Cancel", PopupCancel, popup.pressedCANCEL, 30f, 30f);
			PopupButton(t, "Leaderboard", PopupLeaderboard, popup.PressOpenLeaderboard, 60f, 24f).showOnlyWhenCustomLeaderboardEnabled = true;
			PopupButton(t, "DayLeaderboard", PopupDayLeaderboard, popup.PressOpenDayLeaderboard, 60f, 24f).showOnlyWhenDayHaveLeaderboard = true;
			return popup.gameObject;
		}

		/// <summary>The day's canvas: the seven day names (Sunday first, as DayOfWeek counts) and the speedrun texts.</summary>
		static DayCanvas DayNames(Transform popup)
		{
			GameObject go = Node(popup, "DayCanvas", new Vector3(0f, 100f, -1f));
			DayCanvas canvas = go.AddComponent<DayCanvas>();
			canvas.dayNames = new GameObject[7];
			for (int i = 0; i < 7; i++)
			{
				canvas.dayNames[i] = Label(go.transform, ((DayOfWeek)i).ToString(), Vector3.zero, ((DayOfWeek)i).ToString().ToUpperInvariant()).gameObject;
				canvas.dayNames[i].SetActive(false);
			}
			canvas.recordText = Label(go.transform, "Record", new Vector3(0f, -130f, 0f), "");
			canvas.recordText.enabled = false;
			canvas.parentFirstPosition = Node(go.transform, "FirstPosition", new Vector3(0f, -150f, 0f));
			canvas.nameFirstText = Label(canvas.parentFirstPosition.transform, "Name", new Vector3(-30f, 0f, 0f), "");
			canvas.timeFirstText = Label(canvas.parentFirstPosition.transform, "Time", new Vector3(30f, 0f, 0f), "");
			canvas.parentFirstPosition.SetActive(false);
			return canvas;
		}

		/// <summary>The info pop-up: restore purchases, the privacy policy, the developer's page.</summary>
		static GameObject InfoPopup()
		{
			CalendarPopUp popup = PopupPanel("PopupInfo");
			popup.ignoreDay = true;
			Transform t = popup.transform;
			PopupButton(t, "RestorePurchases", InfoRestore, popup.restorePURCHASES);
			PopupButton(t, "PrivacyPolicy", InfoPrivacy, popup.openPrivacyPolicy);
			PopupButton(t, "Developer", InfoDeveloper, popup.openRALNOZO);
			PopupButton(t, "Cancel", PopupCancel, popup.pressedCANCEL, 30f, 30f);
			return popup.gameObject;
		}

		/// <summary>The present pop-up (the yellow one): the gift to tap, what it reveals, and OK once revealed.</summary>
		static GameObject PresentPopup()
		{
			CalendarPopUp popup = PopupPanel("PopupPresent");
			popup.ignoreDay = true;
			Transform t = popup.transform;

			GameObject giftGo = Node(t, "BigGift", View(PresentGift, -1f));
			giftGo.layer = LayerMask.NameToLayer("UI");
			giftGo.AddComponent<SpriteRenderer>().sprite = Blank("big_gift", 80f, 80f);
			giftGo.AddComponent<BoxCollider2D>().size = new Vector2(80f, 80f);
			CalendarBigGift gift = giftGo.AddComponent<CalendarBigGift>();
			GameObject burst = Prefab("GiftBurst");
			GAFMovieClip clip = burst.AddComponent<GAFMovieClip>();
			clip.length = 1f;
			clip.playAutomatically = true;
			IgnoreTimeScale(clip);
			gift.GAFPrefab = burst;
			gift.whitePopUpbackground = Blank("popup_white", 180f, 240f);
			gift.name = Sprite(t, "Name", new Vector3(0f, 90f, -1f), 80f, 14f);
			gift.selfiebackground = Sprite(t, "SelfieBackground", new Vector3(0f, 20f, -1f), 100f, 100f);
			gift.selfiebackground2 = Sprite(t, "SelfieBackground2", new Vector3(0f, 20f, -1.1f), 64f, 64f);
			gift.selfiebackgroundBackground = Sprite(t, "SelfieBackgroundBackground", new Vector3(0f, 20f, -0.9f), 120f, 120f);
			gift.titleRenderer = Sprite(t, "Title", new Vector3(0f, 90f, -1.2f), 80f, 14f);
			gift.titleRenderer.gameObject.SetActive(false);
			gift.characterBackground = Blank("character_background", 100f, 100f);
			gift.selfieNameSprite = Blank("selfie_name", 80f, 14f);
			gift.okButton = PopupButton(t, "OK", PresentOK, popup.pressedCANCELinGift).gameObject;
			gift.okButton.SetActive(false);
			return popup.gameObject;
		}

		/// <summary>The clip's "ignore time scale" setting (the calendar pauses the game while the gift bursts).</summary>
		static void IgnoreTimeScale(GAFBaseClip clip)
		{
			clip.ignoreTimeScale = true;
		}

		/// <summary>The checkpoint mode pop-up (shown once when ads are removed), placed where the calendar camera first looks.</summary>
		static GameObject CheckpointModePopup(Vector3 cameraAt)
		{
			GameObject go = Prefab("PopupCheckpointMode");
			go.transform.position = new Vector3(cameraAt.x, cameraAt.y, 0f);
			go.AddComponent<SpriteRenderer>().sprite = Blank("checkpoint_mode_panel", 180f, 240f);
			CalendarPopUpCheckpointMode popup = go.AddComponent<CalendarPopUpCheckpointMode>();
			popup.backgroundPrefab = Background("PopupCheckpointModeBackground");
			PopupButton(go.transform, "Free", CheckpointModeFree, popup.ButtonFreeMode);
			PopupButton(go.transform, "Auto", CheckpointModeAuto, popup.ButtonAutoMode);
			PopupButton(go.transform, "Fruit", CheckpointModeFruit, popup.ButtonFruitMode);
			return go;
		}

		/// <summary>The character screen: portrait and name, the arrows, OK / Buy / the special character's button, Cancel, get the app, subscribe.</summary>
		static GameObject CharacterScreen()
		{
			GameObject go = Prefab("CharacterSelect");
			go.AddComponent<SpriteRenderer>().sprite = Blank("character_panel", 200f, 300f);
			CharacterSelector cs = go.AddComponent<CharacterSelector>();
			Transform t = go.transform;
			cs.backgroundPrefab = Background("CharacterSelectBackground");
			cs.portrait = Sprite(t, "Portrait", new Vector3(0f, 40f, -1f), 64f, 64f);
			cs.characterName = Sprite(t, "CharacterName", new Vector3(0f, 100f, -1f), 80f, 14f);
			cs.thelock = Sprite(t, "Lock", new Vector3(0f, 40f, -1.1f), 24f, 24f).gameObject;
			cs.thelock.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
			cs.iconBucket = Node(t, "IconBucket", new Vector3(0f, -10f, -1f));
			cs.cameraIcon = SpritePrefab("CameraIcon", 10f, 8f);
			cs.iconGap = 12f;
			cs.unlockedPadlockPrefab = SpritePrefab("UnlockedPadlock", 24f, 24f);
			cs.punchScale = new Vector3(0.1f, 0.1f, 0f);

			GameObject priceGo = Node(t, "Price", View(new Vector2(540f, 760f), -1f));
			TextComponentImage price = priceGo.AddComponent<TextComponentImage>();
			price.letterPrefab = SpritePrefab("letter", 8f, 12f);
			price.characterSprites = Frames("letter", price.characterSet.Length, 8f, 12f);
			cs.price = priceGo;
			priceGo.SetActive(false);

			LeapDay.Button left = PopupButton(t, "ArrowLeft", CharacterLeft, cs.ScrollLeft, 30f, 40f);
			LeapDay.Button right = PopupButton(t, "ArrowRight", CharacterRight, cs.ScrollRight, 30f, 40f);
			cs.arrowButtons = new GameObject[] { left.gameObject, right.gameObject };
			cs.buttonOK = PopupButton(t, "OK", CharacterOK, cs.SelectCharacter).gameObject;
			cs.buttonBuy = PopupButton(t, "Buy", CharacterBuy, cs.buyCharacter).gameObject;
			cs.buttonBuy.SetActive(false);
			cs.buttonSpecialChar = PopupButton(t, "SpecialCharacter", CharacterBuy, cs.PressSpecialCharacterButton).gameObject;
			cs.buttonSpecialChar.SetActive(false);
			cs.buttonCancel = PopupButton(t, "Cancel", CharacterCancel, cs.Cancel).gameObject;
			cs.cancelOriginalPos = cs.buttonCancel.transform.localPosition;
			cs.cancelMovedPos = cs.buttonCancel.transform.localPosition;
			cs.buttonGetApp = PopupButton(t, "GetApp", CharacterGetApp, cs.openGameURL).gameObject;
			cs.buttonGetApp.SetActive(false);
			cs.buttonPremium = PopupButton(t, "Subscribe", CharacterSubscribe, cs.BuySubscription).gameObject;

			GameObject vip = Node(t, "VIPCharacterCanvas", new Vector3(0f, -30f, -1f));
			VIPCharacterCanvas canvas = vip.AddComponent<VIPCharacterCanvas>();
			canvas.lockedGroup = Node(vip.transform, "Locked", Vector3.zero);
			canvas.daysLeftText = Label(canvas.lockedGroup.transform, "DaysLeft", Vector3.zero, "");
			vip.SetActive(false);
			cs.canvasSpecialChar = canvas;
			cs.upsells = new List<CharacterSelector.SpecialCharacterUpsell>();
			cs.upsells.Add(Upsell(SpecialCharactersController.SpecialCharacter.SUPER_YOLK, VIPUpsellAds.Type.CHARACTER_GOLDEN));
			cs.upsells.Add(Upsell(SpecialCharactersController.SpecialCharacter.ROBOT_YOLK, VIPUpsellAds.Type.CHARACTER_ROBOT));
			cs.upsells.Add(Upsell(SpecialCharactersController.SpecialCharacter.MUSCLE_YOLK, VIPUpsellAds.Type.CHARACTER_MUSCLE));
			return go;
		}

		/// <summary>The VIP pop-up (built in the premium part) that a subscribers' character's button opens.</summary>
		static CharacterSelector.SpecialCharacterUpsell Upsell(SpecialCharactersController.SpecialCharacter character, VIPUpsellAds.Type type)
		{
			CharacterSelector.SpecialCharacterUpsell upsell = new CharacterSelector.SpecialCharacterUpsell();
			upsell.specialChar = character;
			upsell.upsellType = type;
			return upsell;
		}
	}
}

/// <summary>
/// The host's stand-in for the screen (nothing is drawn): prints when the calendar opens (the month
/// shown, each day's prize or state, the cups), when a pop-up or the character screen opens or
/// closes (with the points of its buttons), what the character screen shows, and what a present
/// reveals, so a run shows what a player would see.
/// </summary>
public class CalendarScreenLog : MonoBehaviour
{
	CalendarController calendar;
	GameObject popup;
	string popupName;
	string character;
	bool revealed, checkpointModes;
	int cups = -1;

	void LateUpdate()
	{
		// a closed calendar's instance stays set, destroyed (which compares equal to null)
		CalendarController now = CalendarController.instance != null ? CalendarController.instance : null;
		if (!ReferenceEquals(now, calendar))
		{
			calendar = now;
			if (now != null) Console.WriteLine("[screen] calendar open: " + Month(now) + "; back to the level at " + At(LevelScene.CalendarBack) + ", characters at " + At(LevelScene.CalendarCharacters) + ", info at " + At(LevelScene.CalendarInfo) + ", no ads at " + At(LevelScene.CalendarNoAds) + ", VIP at " + At(LevelScene.CalendarVIP));
			else Console.WriteLine("[screen] calendar closed");
		}
		if (calendar == null) { popup = null; character = null; return; }

		if (CharacterManager.instance != null && CharacterManager.instance.CurrentCups != cups)
		{
			cups = CharacterManager.instance.CurrentCups;
			Console.WriteLine("[screen] cups " + cups + ", present level " + CharacterManager.instance.CurrentLevel + " (" + CharacterManager.instance.CupsCollectedForPresent() + " of " + CalendarProgressBar.GetMaxValue() + " toward the next present)");
		}

		GameObject open = calendar.currentPopup != null ? calendar.currentPopup : null;
		if (!ReferenceEquals(popup, null) && (!popup || !ReferenceEquals(open, popup)))
		{
			if (popupName != null) Console.WriteLine("[screen] " + popupName + " closed");
			popup = null;
		}
		if (ReferenceEquals(popup, null) && open != null)
		{
			popup = open;
			revealed = false;
			// the character screen has lines of its own (below)
			popupName = open.GetComponent<CharacterSelector>() == null ? Name(open) : null;
			if (popupName != null) Console.WriteLine("[screen] " + popupName + " shown" + Detail(open) + ": tap " + Buttons(open));
		}

		CalendarBigGift gift = popup != null ? popup.GetComponentInChildren<CalendarBigGift>(true) : null;
		if (gift != null && !revealed && gift.okButton.activeSelf)
		{
			revealed = true;
			Console.WriteLine("[screen] present revealed: " + Sprite(gift.titleRenderer) + " / " + Sprite(gift.selfiebackground2) + "; tap OK at " + At(LevelScene.PresentOK));
		}

		bool modes = false;
		foreach (CalendarPopUpCheckpointMode m in FindObjectsOfType<CalendarPopUpCheckpointMode>()) modes |= m.IsActive();
		if (modes != checkpointModes)
		{
			checkpointModes = modes;
			Console.WriteLine("[screen] checkpoint mode pop-up " + (modes ? "shown: tap Free at " + At(LevelScene.CheckpointModeFree) + ", Auto at " + At(LevelScene.CheckpointModeAuto) + ", Fruit at " + At(LevelScene.CheckpointModeFruit) : "closed"));
		}

		CharacterSelector cs = CharacterSelector.instance;
		string shows = cs != null ? Sprite(cs.portrait) + (cs.portrait.color == Color.black ? " (locked" + (cs.price.activeSelf ? ", price " + cs.price.GetComponent<TextComponentImage>().text : "") + ")" : "") + ": tap " + Buttons(cs.gameObject) : null;
		if (shows != character)
		{
			character = shows;
			Console.WriteLine("[screen] character screen " + (shows != null ? "shows " + shows : "closed"));
		}
	}

	static string Month(CalendarController controller)
	{
		Calendar month = null;
		foreach (Calendar c in controller.GetComponentsInChildren<Calendar>())
		{
			if (c.year == Globals.lastPlayedDay.Year && c.month == Globals.lastPlayedDay.Month) month = c;
		}
		if (month == null) return "(no month)";
		string days = "";
		foreach (GameObject d in month.days)
		{
			CalendarDay day = d.GetComponent<CalendarDay>();
			if (day == null) continue;
			string state = day.ignore ? "future" : Sprite(day.prizeAnimObject.GetComponent<SpriteRenderer>()).Replace("prize_", "");
			if (!day.ignore && PlayerPrefs.GetInt(day.date.ToString("yyMMdd"), -1) == -1) state = "unplayed";
			days += " " + day.dayNumber + "=" + state;
		}
		return new DateTime(month.year, month.month, 1).ToString("MMMM yyyy") + ", days" + days;
	}

	static string Name(GameObject go)
	{
		return go.name.Replace("(Clone)", "");
	}

	static string Detail(GameObject go)
	{
		CalendarPopUp p = go.GetComponent<CalendarPopUp>();
		if (p == null || p.prizeRenderer == null) return "";
		return " for " + Globals.lastClickedDay.ToString("yyyy-MM-dd") + ", prize " + Sprite(p.prizeRenderer).Replace("popup_prize_", "");
	}

	/// <summary>The active buttons of a pop-up, at their screen points under the calendar camera once it has grown to full size.</summary>
	static string Buttons(GameObject go)
	{
		Camera cam = CalendarController.instance != null ? CalendarController.instance.cam : null;
		string s = "";
		foreach (LeapDay.Button b in go.GetComponentsInChildren<LeapDay.Button>())
		{
			Vector3 p = go.transform.position;
			for (Transform t = b.transform; t != go.transform; t = t.parent) p += t.localPosition;
			if (cam != null) p = cam.WorldToScreenPoint(p);
			s += (s.Length > 0 ? ", " : "") + b.name + " at " + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y);
		}
		CalendarBigGift gift = go.GetComponentInChildren<CalendarBigGift>();
		if (gift != null) s += (s.Length > 0 ? ", " : "") + "the gift at " + At(LevelScene.PresentGift);
		return s;
	}

	static string At(Vector2 p)
	{
		return Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y);
	}

	static string Sprite(SpriteRenderer sr)
	{
		return sr != null && sr.sprite != null ? sr.sprite.name : "nothing";
	}
}
