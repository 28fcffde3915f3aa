using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The settings as a player reaches them: the calendar's settings button opens the pop-up (its
/// toggles, the hidden code keyboard, the debug switch); the selfie button and the share; the
/// review request after completed days. Points are LevelScene's settings points (the README's).
/// </summary>
public static class SettingsPath
{
	/// <summary>Opens the calendar from the level, then the settings pop-up.</summary>
	public static void Open()
	{
		CalendarPath.Open();
		CalendarPath.Tap(LevelScene.CalendarSettingsButton);
		Assert.Equal("PopupSettings", CalendarPath.Popup());
	}

	/// <summary>Ten taps on the pop-up's title open the touch keyboard; the text is typed into it.</summary>
	public static void Code(string code)
	{
		for (int i = 0; i < 10; i++) CalendarPath.Tap(LevelScene.SettingsCodeButton, 0f);
		Engine.QueueType(Time.unscaledTime, code);
		GameRun.Run(0.2f);
	}

	public static LeapDay.Button Toggle(string name)
	{
		foreach (LeapDay.Button b in UnityEngine.Object.FindObjectsOfType<LeapDay.Button>()) if (b.name == name) return b;
		return null;
	}
}

public class SettingsTests
{
	// ------------------------------------------------------------------ J16: settings
	[Fact]
	public void TheSettingsTogglesChangeAndAreKeptForTheNextRun()
	{
		string save = Directory.CreateTempSubdirectory("game-save-").FullName;
		GameRun.Start("Level", null, save);
		SettingsPath.Open();
		Assert.False(SettingsPath.Toggle("Music").ToggleDown);
		CalendarPath.Tap(LevelScene.SettingsMusicButton);
		CalendarPath.Tap(LevelScene.SettingsSoundButton);
		CalendarPath.Tap(LevelScene.SettingsHapticButton);
		Assert.Equal(0, SoundManager.instance.musicEnabled);
		Assert.Equal(0, SoundManager.instance.sfxEnabled);
		Assert.False(HapticFeedback.IsFlagEnabled());
		Assert.True(SettingsPath.Toggle("Music").ToggleDown);
		CalendarPath.Tap(LevelScene.SettingsCloseButton);
		Assert.Null(CalendarPath.Popup());
		Engine.Shutdown();

		GameRun.Start("Level", null, save);
		GameRun.Run(0.1f);
		Assert.Equal(0, SoundManager.instance.musicEnabled);
		Assert.Equal(0, SoundManager.instance.sfxEnabled);
		Assert.Equal(0, PlayerPrefs.GetInt("haptic enabled"));
		SettingsPath.Open();
		Assert.True(SettingsPath.Toggle("Music").ToggleDown);
		Assert.True(SettingsPath.Toggle("Sounds").ToggleDown);
		Assert.True(SettingsPath.Toggle("Haptic").ToggleDown);
		CalendarPath.Tap(LevelScene.SettingsMusicButton);
		Assert.Equal(1, SoundManager.instance.musicEnabled);
		Assert.Equal(1, PlayerPrefs.GetInt("music enabled"));
		// the auto-checkpoint toggle shows only once a checkpoint mode is stored (premium)
		Assert.Null(SettingsPath.Toggle("AutoCheckpoints"));
	}

	[Fact]
	public void WithAdsRemovedTheAutoCheckpointToggleSwitchesTheCheckpointMode()
	{
		UnityEngine.Purchasing.TestStore.Clear();
		UnityEngine.Purchasing.TestStore.MarkOwned(GameServices.GetRemoveAdsProductID(GameServices.RemoveAdsIDs.NEW_ID));
		try
		{
			GameRun.Start("Level");
			CalendarPath.Open();
			// the first calendar after the purchase asks for the mode once
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<CalendarPopUpCheckpointMode>() != null, 2f));
			CalendarPath.Tap(LevelScene.CheckpointModeFree);
			Assert.Equal(PremiumCheckpoint.MODE.FREE, PremiumCheckpoint.CURRENT_MODE);
			CalendarPath.Tap(LevelScene.CalendarSettingsButton);
			Assert.Equal("PopupSettings", CalendarPath.Popup());
			Assert.True(SettingsPath.Toggle("AutoCheckpoints").ToggleDown);
			CalendarPath.Tap(LevelScene.SettingsCheckpointButton);
			Assert.Equal(PremiumCheckpoint.MODE.AUTO, PremiumCheckpoint.CURRENT_MODE);
			Assert.Equal(1, PlayerPrefs.GetInt(PremiumCheckpoint.CHECKPOINT_MODE_KEY));
			Assert.False(SettingsPath.Toggle("AutoCheckpoints").ToggleDown);
		}
		finally { UnityEngine.Purchasing.TestStore.Clear(); }
	}

	// ------------------------------------------------------------------ J17: the code keyboard
	[Fact]
	public void TenTapsOpenTheKeyboardAndTheTypedCodeRuns()
	{
		GameRun.Start("Level");
		SettingsPath.Open();
		for (int i = 0; i < 9; i++) CalendarPath.Tap(LevelScene.SettingsCodeButton, 0f);
		Assert.DoesNotContain("[keyboard] open", GameRun.Log.ToString());
		CalendarPath.Tap(LevelScene.SettingsCodeButton, 0f);
		Assert.Contains("[keyboard] open", GameRun.Log.ToString());
		Engine.QueueType(Time.unscaledTime, "iddqd");
		GameRun.Run(0.2f);
		Assert.True(Globals.invincible);
		Assert.True(Player.instance.invulnerable);

		SettingsPath.Code("days160601-160630g");
		Assert.Equal(3, PlayerPrefs.GetInt("160601", -1));
		Assert.Equal(3, PlayerPrefs.GetInt("160630", -1));
		Assert.Equal(-1, PlayerPrefs.GetInt("160701", -1));

		// "chars" alone unlocks every character the code knows (ids 0 to 35)
		Assert.DoesNotContain(35, CharacterManager.instance.unlockedCharacters);
		SettingsPath.Code("chars");
		for (int i = 0; i <= 35; i++) Assert.Contains(i, CharacterManager.instance.unlockedCharacters);
		Assert.Equal(35, PlayerPrefs.GetInt("latestChar"));
	}

	[Fact]
	public void DayCodesParseTheRangeTheTrophyLetterAndTheLimits()
	{
		GameRun.Start("Level");
		SettingsPath.Open();
		SettingsPath.Code("days170720-170810f");      // a range past the last day is cut at 2017-07-25
		Assert.Equal(4, PlayerPrefs.GetInt("170720", -1));
		Assert.Equal(4, PlayerPrefs.GetInt("170725", -1));
		Assert.Equal(-1, PlayerPrefs.GetInt("170726", -1));
		SettingsPath.Code("days160605s");             // one day; s is silver
		Assert.Equal(2, PlayerPrefs.GetInt("160605", -1));
		SettingsPath.Code("days160606X");             // any other letter is bronze; the separator is not checked
		Assert.Equal(1, PlayerPrefs.GetInt("160606", -1));
		SettingsPath.Code("days160607x160608g");
		Assert.Equal(3, PlayerPrefs.GetInt("160608", -1));

		// rejected: a single day past the last day, a day before the first, an end before the start,
		// a date that does not parse, a wrong length
		foreach (string code in new[] { "days170726g", "days160510g", "days160510-160512g", "days160620-160610g", "days16ab01-160630g", "days1606011g" })
			SettingsPath.Code(code);
		foreach (string key in new[] { "170726", "160510", "160511", "160512", "160610", "160620", "160611" })
			Assert.Equal(-1, PlayerPrefs.GetInt(key, -1));
		Assert.Contains("parse error", GameRun.Log.ToString());
	}

	[Fact]
	public void CharacterAndLevelCodes()
	{
		GameRun.Start("Level");
		SettingsPath.Open();
		CharacterManager cm = CharacterManager.instance;
		string name = cm.characterPacks[7].characterName;
		Assert.DoesNotContain(7, cm.unlockedCharacters);
		SettingsPath.Code("chars" + name);
		Assert.Contains(7, cm.unlockedCharacters);
		Assert.DoesNotContain(8, cm.unlockedCharacters);
		SettingsPath.Code("chars" + cm.characterPacks[40].characterName);   // only the first 36 packs
		Assert.DoesNotContain(40, cm.unlockedCharacters);

		SettingsPath.Code("level5");
		Assert.Equal(4, PlayerPrefs.GetInt("currentLevel"));
		Assert.Equal(32, PlayerPrefs.GetInt("currentCups"));
		SettingsPath.Code("level151");
		Assert.Equal(4, PlayerPrefs.GetInt("currentLevel"));
	}

	[Fact]
	public void TheOldPremiumCodesOnlyAskTheStoreWhichFails()
	{
		GameRun.Start("Level");
		SettingsPath.Open();
		SettingsPath.Code("testoldpremium");
		SettingsPath.Code("testoldpremiumdiscount");
		GameRun.Run(0.5f);
		string log = GameRun.Log.ToString();
		Assert.Contains("[Store] purchase " + GameServices.GetRemoveAdsProductID(GameServices.RemoveAdsIDs.OLD_ID) + " failed", log);
		Assert.Contains("[Store] purchase " + GameServices.GetRemoveAdsProductID(GameServices.RemoveAdsIDs.OLD_ID_DISCOUNT) + " failed", log);
		Assert.False(AdsManager.instance.AreAdsRemoved());
		Assert.Equal(PremiumCheckpoint.MODE.NONE, PremiumCheckpoint.CURRENT_MODE);
	}

	[Fact]
	public void ALanguageCodeReachesLanguageModify()
	{
		GameRun.Start("Level");
		SettingsPath.Open();
		Text text = LevelScene.LanguageText.GetComponent<Text>();
		RectTransform rect = LevelScene.LanguageText.GetComponent<RectTransform>();
		Assert.Equal(40, text.fontSize);
		Vector2 at = rect.anchoredPosition;
		SettingsPath.Code("testspanish");
		Assert.Equal(Languages.Language.SPANISH, Languages.GetCurrentLanguage());
		Assert.Equal(34, text.fontSize);
		Assert.Equal(at, rect.anchoredPosition);
		SettingsPath.Code("testrussian");
		Assert.Equal(30, text.fontSize);
		Assert.Equal(new Vector2(0f, -10f), rect.anchoredPosition);
		SettingsPath.Code("testgerman");                // no modifier: the first layout
		Assert.Equal(40, text.fontSize);
		Assert.Equal(at, rect.anchoredPosition);
	}

	// ------------------------------------------------------------------ J18: review request
	[Fact]
	public void CompletingADayRaisesTheReviewRequest()
	{
		GameRun.Start("Level");
		Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<Trophy>() != null, 5f));
		GameRun.Run(0.1f);
		Assert.False(ReviewRequestManager.reviewRequestAvail);
		CalendarPath.Open();                            // no day completed: no request
		Assert.DoesNotContain("Request review", GameRun.Log.ToString());
		CalendarPath.Tap(LevelScene.CalendarBack);
		UnityEngine.Object.FindObjectOfType<Trophy>().startPressedAnimation();
		Assert.True(ReviewRequestManager.reviewRequestAvail);
		Assert.Equal(1, PlayerPrefs.GetInt("rrm_completedcount"));
		Assert.Equal(3, PlayerPrefs.GetInt("rrm_reqdays"));

		// the calendar, opened next, makes the request once; opened again, not again
		CalendarPath.Open();
		Assert.False(ReviewRequestManager.reviewRequestAvail);
		CalendarPath.Tap(LevelScene.CalendarBack);
		CalendarPath.Open();
		Assert.Equal(2, GameRun.Log.ToString().Split("Request review").Length);
	}

	[Fact]
	public void TheReviewRequestComesAfterTheFirstTheFourthAndThe363rdDay()
	{
		string save = Directory.CreateTempSubdirectory("game-save-").FullName;
		GameRun.Start("Level", null, save);
		GameRun.Run(0.1f);
		string raised = "";
		for (int day = 1; day <= 364; day++)
		{
			if (day == 200)
			{
				// the counts are kept for the next run
				Engine.Shutdown();
				GameRun.Start("Level", null, save);
				GameRun.Run(0.1f);
			}
			ReviewRequestManager.reviewRequestAvail = false;
			ReviewRequestManager.instance.dayCompleted();
			if (ReviewRequestManager.reviewRequestAvail) raised += " " + day;
		}
		Assert.Equal(" 1 4 363 364", raised);
	}

	// ------------------------------------------------------------------ J19: share
	[Fact]
	public void TheSelfieButtonPausesAndShareWritesThePngForTheShareSheet()
	{
		GameRun.Start("Level");
		Assert.True(GameRun.RunUntil(() => Globals.canPressCOG, 5f));
		CalendarPath.Tap(LevelScene.SelfieButtonPoint);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(LevelScene.ShareButtons.IsOpen());
		CalendarPath.Tap(LevelScene.ShareButtonPoint);
		string[] pngs = Directory.GetFiles(Application.persistentDataPath, "*.png");
		Assert.Single(pngs);
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(pngs[0])[0..4]);
		Assert.Contains("[Share] file=" + pngs[0] + " subject=", GameRun.Log.ToString());

		CalendarPath.Tap(LevelScene.CancelShareButtonPoint);
		Assert.False(LevelScene.ShareButtons.IsOpen());
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Globals.canPressCOG);
	}

	// ------------------------------------------------------------------ J23: debug panel
	/// <summary>A tap held this long on the pop-up's bottom line, queued through the engine's input (the start's `--tap T@X,Y,SECONDS`).</summary>
	static void Hold(float seconds)
	{
		Engine.QueueTap(Time.unscaledTime, LevelScene.SettingsDebugHold.x, LevelScene.SettingsDebugHold.y, seconds);
		GameRun.Run(seconds + 0.2f);
	}

	[Fact]
	public void AHeldSwitchOpensTheDebugPanelAndItsTogglesSetTheirPrefs()
	{
		GameRun.Start("Level");
		SettingsPath.Open();
		Hold(4f);
		Assert.False(LevelScene.DebugPanel.activeSelf);
		Hold(6f);
		Assert.True(LevelScene.DebugPanel.activeSelf);
		Assert.True(Globals.ignoreRegularButtons);

		CalendarPath.Tap(LevelScene.DebugRow(0), 0.1f);            // SELNEVAN: DFPL
		CalendarPath.Tap(LevelScene.DebugRow(1), 0.1f);            // FORCE_ADS_ON: DFAO
		CalendarPath.Tap(LevelScene.DebugRow(3), 0.1f);            // AUTO_SCORE: DAS
		CalendarPath.Tap(LevelScene.DebugRow(4), 0.1f);            // BONUS_ROOM_ON: DBRO
		CalendarPath.Tap(LevelScene.DebugRow(4), 0.1f);            // ... and off again
		Assert.Equal(1, PlayerPrefs.GetInt("DFPL"));
		Assert.Equal(1, PlayerPrefs.GetInt("DFAO"));
		Assert.Equal(1, PlayerPrefs.GetInt("DAS"));
		Assert.Equal(0, PlayerPrefs.GetInt("DBRO"));
		bool haptic = HapticFeedback.IsFlagEnabled();
		CalendarPath.Tap(LevelScene.DebugRow(6), 0.1f);            // HAPTIC_FEEDBACK
		Assert.NotEqual(haptic, HapticFeedback.IsFlagEnabled());

		CalendarPath.Tap(LevelScene.DebugNextButton, 0.1f);
		CalendarPath.Tap(LevelScene.DebugRow(4), 0.1f);            // FORCE_ACTIVE_VIP: shown as VIP, owns nothing
		Assert.True(PremiumSubscription.IsSubscriptionVIPForced());
		Assert.False(PremiumSubscription.IsPrefsSubscriptionActive());
		CalendarPath.Tap(LevelScene.DebugCloseButton, 0.1f);
		Assert.False(LevelScene.DebugPanel.activeSelf);
		Assert.False(Globals.ignoreRegularButtons);
	}
}
