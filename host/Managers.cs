// The managers that live across scenes (DontDestroyOnLoad), as the first scene held them.
using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;

/// <summary>
/// Each manager sits on its own root GameObject with the inspector fields its script reads. The
/// first scene creates them; a later scene creates again only those that are gone (the ones that
/// parent themselves to the scene's camera go with it, as a scene's own copy would). Other parts
/// of the host fill what their jobs need through the hooks below, before the managers wake.
/// </summary>
public static class Managers
{
	public static AdsManager Ads;
	public static SoundManager Sound;
	public static CharacterManager Characters;
	public static PlayerPrefsUtil Prefs;
	public static GUIDHelper Guid;
	public static UpdateChecker Updates;
	public static BonusRoomChecker BonusRooms;
	public static GlobalDebug DebugFlags;
	public static AndroidBackButton BackButton;
	public static AdTransitionDisplay AdTransition;
	public static NoAdsUpSell UpSell;
	public static NoAdsReminder Reminder;
	public static CrossPromotion CrossPromo;
	public static RemoteSettingsManager Remote;
	public static LeaderboardManager Leaderboard;
	public static IAPurchaser Purchaser;

	/// <summary>Plain characters (ids 0..n-1) and selfies: three a character, 168 in all, as the selfie ids the code adds (up to #167) need.</summary>
	public const int CHARACTERS = 56;
	public const int SELFIES_PER_CHARACTER = 3;

	/// <summary>Every sound name the code plays; each gets a blank half-second clip.</summary>
	public static readonly string[] SoundNames = {
		"all_fruit_fanfare", "arrow_fire", "beam_up", "beast_trigger", "bird_lay", "blade_impact", "block_face", "bomb_explosion",
		"bomb_warning", "boomerang_throw", "break_block", "bubble", "bumper_hit_1", "bumper_hit_2", "calendar_cup", "calendar_fruit",
		"camera_shutter", "cannon_fire", "cannot_open_chest", "casino_block_slide", "casino_block_spin", "casino_lose", "charger_retract1",
		"charger_retract2", "checkpoint_unlock", "chest_open", "chicken_lay", "chomp", "click", "cloud_electric", "cloud_woosh",
		"crowd_cup_cheer", "crowd_end_level_cheer", "crowd_start_cheer", "dino_roar", "dino_sheen", "door_close", "door_open",
		"dragon_flap", "dropper_fall", "eel_a", "eel_b", "elevator_move", "enemy_hit3", "enemy_respawn", "fall", "finish_level",
		"fire_brick_flame", "fire_skull", "firework_bg", "fruit_collect", "fruit_collect_big", "gift_burst", "gift_stretch",
		"helmet_bounce", "icicle_break", "impact_big", "impact_small", "ironsuit_end", "ironsuit_impact", "ironsuit_start",
		"ironsuit_thrust", "jump", "jump1", "laser_finish", "laser_loop", "laser_start", "laserwall", "machine_button", "machine_pay",
		"machine_stop", "machine_win", "machine_win_powerup", "menu_back", "menu_click", "menu_close", "menu_open", "mud_impact",
		"mud_jump", "mud_monster", "muscle_kickpunch", "muscle_power_down", "muscle_power_up", "ping", "player_died", "player_respawn",
		"ralnozo", "reelspin", "robot_fruitfire", "rotate_block", "rubber", "sawblade", "shield_end", "shield_hit", "shield_start",
		"skull_lock", "skull_unlock", "snowball_big", "spend", "splat", "spring", "squid_down", "squid_up", "start_gong", "sticky1",
		"sticky2", "stomp", "tick", "timerswitch", "timerswitch_reset", "title_impact", "tongue", "trunky_shot", "turtle_fire",
		"turtle_reload", "wheel_spin", "wooly_beast_impact", "wooly_trunky_birth", "wooly_trunky_fire_big", "yolk_absorb", "yolk_fire",
		"zombie" };
	/// <summary>Music the code plays by name.</summary>
	public static readonly string[] MusicNames = { "intro" };

	/// <summary>Creates the managers that are not there yet: the first scene loaded creates them, later ones find them.</summary>
	public static void Ensure()
	{
		// PlayerPrefsUtil first: CharacterManager saves through it while it wakes
		if (Guid == null) Guid = Root<GUIDHelper>("GUIDHelper");
		if (Prefs == null) Prefs = Root<PlayerPrefsUtil>("PlayerPrefsUtil");
		if (DebugFlags == null) DebugFlags = Root<GlobalDebug>("GlobalDebug");
		if (Remote == null) Remote = Root<RemoteSettingsManager>("RemoteSettingsManager");
		if (Purchaser == null) Purchaser = Root<IAPurchaser>("IAPurchaser");
		if (Sound == null) Sound = MakeSound();
		if (Characters == null) Characters = MakeCharacters();
		if (Ads == null)
		{
			Ads = Root<AdsManager>("AdsManager");
		}
		if (Updates == null) Updates = Root<UpdateChecker>("UpdateChecker");
		if (BonusRooms == null) BonusRooms = Root<BonusRoomChecker>("BonusRoomChecker");
		if (BackButton == null) BackButton = Root<AndroidBackButton>("AndroidBackButton");
		if (CrossPromo == null) CrossPromo = Root<CrossPromotion>("CrossPromotion");
		if (Leaderboard == null) Leaderboard = MakeLeaderboard();
		// These three hang themselves on the scene's main camera
		if (AdTransition == null) AdTransition = MakeAdTransition();
		if (UpSell == null) UpSell = MakeUpSell();
		if (Reminder == null) Reminder = MakeReminder();
	}

	static T Root<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	static Sprite Blank(string name, float size = 16f)
	{
		return Engine.BlankSprite(name, size, size);
	}

	static SoundManager MakeSound()
	{
		GameObject go = new GameObject("SoundManager");
		go.AddComponent<AudioSource>();
		go.AddComponent<AudioLowPassFilter>();
		SoundManager sm = go.AddComponent<SoundManager>();
		sm.musicItems = new List<SoundManager.MusicItem>();
		foreach (string n in MusicNames) sm.musicItems.Add(Clip(n, 60f));
		sm.soundItems = new List<SoundManager.MusicItem>();
		foreach (string n in SoundNames) sm.soundItems.Add(Clip(n, 0.5f));
		return sm;
	}

	static SoundManager.MusicItem Clip(string name, float length)
	{
		SoundManager.MusicItem item = new SoundManager.MusicItem();
		item.name = name;
		item.clip = AudioClip.Create(name, length);
		return item;
	}

	static CharacterManager MakeCharacters()
	{
		CharacterManager cm = Root<CharacterManager>("CharacterManager");
		cm.defaultDeathFrames = Frames("death", 3);
		cm.defaultRespawnFrames = Frames("respawn", 3);
		cm.defaultBeamFrames = Frames("beam", 3);
		cm.characterPacks = new List<CharacterManager.CharacterPack>();
		for (int i = 0; i < CHARACTERS; i++) cm.characterPacks.Add(NewCharacter("character" + i.ToString("00"), i));
		// the characters after the first are sold: the store products that are neither remove-ads
		// nor subscriptions, in order
		List<string> products = new List<string>();
		foreach (string id in GameServices.Products.Split(';'))
			if (id.Length > 0 && !GameServices.IsRemoveAdsID(id) && !GameServices.IsSubscriptionID(id)) products.Add(id);
		for (int i = 1; i < CHARACTERS && i - 1 < products.Count; i++) cm.characterPacks[i].iapName = products[i - 1];
		SpecialCharacters(cm);
		cm.gameObject.AddComponent<CharacterSubscription>();
		cm.selfieShots = new List<CharacterManager.SelfieShot>();
		for (int i = 0; i < CHARACTERS * SELFIES_PER_CHARACTER; i++)
		{
			CharacterManager.SelfieShot shot = new CharacterManager.SelfieShot();
			shot.characterRef = i / SELFIES_PER_CHARACTER;
			shot.image = Blank("selfie" + i, 64f);
			cm.selfieShots.Add(shot);
		}
		cm.presentList = new List<CharacterManager.Present>();
		return cm;
	}

	/// <summary>
	/// The subscribers' characters (CharacterSubscription unlocks them while the subscription is
	/// held; without it each also opens after its count of days reaching the top), after the plain
	/// ones, their ids their places in the list.
	/// </summary>
	static void SpecialCharacters(CharacterManager cm)
	{
		string[] names = { "superyolk", "robotyolk", "muscleyolk" };
		SpecialCharactersController.SpecialCharacter[] kinds = {
			SpecialCharactersController.SpecialCharacter.SUPER_YOLK,
			SpecialCharactersController.SpecialCharacter.ROBOT_YOLK,
			SpecialCharactersController.SpecialCharacter.MUSCLE_YOLK };
		for (int i = 0; i < names.Length; i++)
		{
			CharacterManager.CharacterPack pack = NewCharacter(names[i], cm.characterPacks.Count);
			pack.isSpecialCharacter = true;
			pack.showOnSubscriptionEnabled = true;
			pack.specialCharacter = kinds[i];
			pack.unlockData.prefsKey = "special_" + names[i] + "_days";
			pack.unlockData.daysUnlock = 30;
			cm.characterPacks.Add(pack);
		}
	}

	static List<Sprite> Frames(string name, int count)
	{
		List<Sprite> list = new List<Sprite>();
		for (int i = 0; i < count; i++) list.Add(Blank(name + i));
		return list;
	}

	/// <summary>A plain character: one blank frame in each animation it has (the inspector never leaves a list null).</summary>
	public static CharacterManager.CharacterPack NewCharacter(string name, int id)
	{
		CharacterManager.CharacterPack pack = new CharacterManager.CharacterPack();
		pack.characterName = name;
		pack.characterID = id;
		pack.iapName = "";
		pack.urlToGetApp = "";
		foreach (FieldInfo f in typeof(CharacterManager.CharacterPack).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.FieldType == typeof(Sprite)) f.SetValue(pack, Blank(name + "_" + f.Name));
			// the character screen's button shows the sixth running frame
			else if (f.FieldType == typeof(List<Sprite>)) f.SetValue(pack, Frames(name + "_" + f.Name, f.Name == "runningAnim" ? 8 : 1));
			else if (f.FieldType == typeof(CharacterManager.CharacterPack.RobotHeadAnim))
			{
				CharacterManager.CharacterPack.RobotHeadAnim anim = new CharacterManager.CharacterPack.RobotHeadAnim();
				anim.openAnim = Frames(name + "_" + f.Name + "_open", 1);
				anim.closeAnim = Frames(name + "_" + f.Name + "_close", 1);
				f.SetValue(pack, anim);
			}
		}
		return pack;
	}

	static LeaderboardManager MakeLeaderboard()
	{
		GameObject go = new GameObject("LeaderboardManager");
		LeaderboardManager lm = go.AddComponent<LeaderboardManager>();
		GameObject main = new GameObject("Leaderboard");
		main.transform.SetParent(go.transform, false);
		main.SetActive(false);
		lm.mainParent = main;
		lm.verticalGroup = Engine.CreateUIObject("Entries", main.transform, 540f, 960f, 900f, 1400f).GetComponent<RectTransform>();
		// the way back to the calendar, at the top, clear of the calendar's and the day pop-up's buttons
		Engine.CreateUIObject("Back", main.transform, LevelScene.LeaderboardBackAt.x, LevelScene.LeaderboardBackAt.y, 300f, 120f).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(lm.Hide);
		// the leaderboard file the game ships (Resources/leaderboard.*), as the scene's field held it; empty if there is none
		lm.leaderboardFile = Resources.Load<TextAsset>("leaderboard") ?? new TextAsset("");
		lm.entryPrefab = LeaderboardEntryPrefab(go);
		// a row for each entry of the file and one for the player's own (every name the player gives shares one id)
		lm.entriesPoolNumber = JsonHelper.FromJsonList<LeaderboardEntryData>(lm.leaderboardFile.text).Count + 1;
		go.AddComponent<LeaderboardScreenLog>();
		return lm;
	}

	/// <summary>A row of the board (kept under an inactive holder of the manager, so it lasts as the manager does): rank, name, time and the background the player's own row lights.</summary>
	static GameObject LeaderboardEntryPrefab(GameObject manager)
	{
		GameObject holder = Child(manager, "Prefabs");
		holder.SetActive(false);
		GameObject go = Engine.CreateUIObject("LeaderboardEntry", holder.transform, 540f, 960f, 900f, 80f);
		LeaderboardEntry entry = go.AddComponent<LeaderboardEntry>();
		entry.backgroundImage = go.AddComponent<UnityEngine.UI.Image>();
		entry.textRank = Engine.CreateUIObject("Rank", go.transform, 180f, 960f, 160f, 80f).AddComponent<UnityEngine.UI.Text>();
		entry.textName = Engine.CreateUIObject("Name", go.transform, 480f, 960f, 360f, 80f).AddComponent<UnityEngine.UI.Text>();
		entry.textTime = Engine.CreateUIObject("Time", go.transform, 840f, 960f, 240f, 80f).AddComponent<UnityEngine.UI.Text>();
		entry.highlightColor = new Color(1f, 0.85f, 0.2f);
		entry.highlightCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		return go;
	}

	static AdTransitionDisplay MakeAdTransition()
	{
		GameObject go = new GameObject("AdTransitionDisplay");
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		AdTransitionDisplay ad = go.AddComponent<AdTransitionDisplay>();
		ad.sprite = Blank("ad_transition", 1080f);
		sr.sprite = ad.sprite;
		ad.correctColor = Color.green;
		ad.wrongColor = Color.red;
		ad.internetConnectionVisual = Child(go, "InternetVisual").AddComponent<SpriteRenderer>();
		ad.adConnectionVisual = Child(go, "AdVisual").AddComponent<SpriteRenderer>();
		return ad;
	}

	static NoAdsUpSell MakeUpSell()
	{
		GameObject go = new GameObject("NoAdsUpSell");
		NoAdsUpSell up = go.AddComponent<NoAdsUpSell>();
		GameObject sign = Child(go, "Sign");
		sign.AddComponent<SpriteRenderer>().sprite = Blank("noads_sign", 600f);
		NoAdsUpSellSign signScript = sign.AddComponent<NoAdsUpSellSign>();
		GameObject star = new GameObject("Star");
		star.transform.SetParent(go.transform, false);
		star.AddComponent<SpriteRenderer>().sprite = Blank("noads_star");
		star.SetActive(false);
		signScript.StarPF = star;
		up.Sign = sign;
		up.yesButton = Engine.CreateUIObject("Yes", go.transform, 0f, 0f, 300f, 150f);
		up.noButton = Engine.CreateUIObject("No", go.transform, 0f, 0f, 300f, 150f);
		GameObject bg = Child(go, "Bg");
		bg.AddComponent<SpriteRenderer>().sprite = Blank("noads_bg", 1920f);
		bg.AddComponent<NoAdsBg>();
		up.bg = bg;
		return up;
	}

	static NoAdsReminder MakeReminder()
	{
		GameObject go = new GameObject("NoAdsReminder");
		go.AddComponent<SpriteRenderer>();
		NoAdsReminder r = go.AddComponent<NoAdsReminder>();
		r.sprites = new Sprite[4];
		for (int i = 0; i < r.sprites.Length; i++) r.sprites[i] = Blank("noads_reminder" + i, 200f);
		return r;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}
}
