using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The calendar as a player reaches it: the pause cog in the level, the day tiles, the pop-ups and
/// the character screen, at the screen points the README gives (LevelScene's calendar points).
/// </summary>
public static class CalendarPath
{
	public static DateTime Today { get { return Globals.getCurrentTime().Date; } }

	/// <summary>A day's key, as the game saves the day's result under it.</summary>
	public static string Key(DateTime day) { return day.ToString("yyMMdd"); }

	/// <summary>The first of the month before this one: every day of it is past.</summary>
	public static DateTime LastMonth { get { DateTime m = Today.AddMonths(-1); return new DateTime(m.Year, m.Month, 1); } }

	/// <summary>The level of today, loaded directly, on a new save with nothing bought and the ads plug-in new (AdsRun.Fresh).</summary>
	public static void StartLevel()
	{
		AdsRun.Fresh();
		GameRun.Start("Level");
	}

	/// <summary>
	/// The calendar opens at the last played day's month (CalendarController.Start): as after playing
	/// a day of that month.
	/// </summary>
	public static void LastPlayed(DateTime day) { Globals.lastPlayedDay = day; }

	/// <summary>Taps the cog once the level lets it be pressed, and runs until the calendar has opened.</summary>
	public static void Open()
	{
		Assert.True(GameRun.RunUntil(() => Globals.canPressCOG, 5f), "the cog never becomes pressable");
		Tap(LevelScene.CalendarCog);
		Assert.True(GameRun.RunUntil(() => CalendarController.instance != null, 3f), "the cog does not open the calendar");
		GameRun.Run(0.5f);
	}

	public static void Tap(Vector2 p, float then = 0.5f)
	{
		GameRun.Tap(p.x, p.y);
		GameRun.Run(then);
	}

	/// <summary>Taps a day of the month shown first; runs until its pop-up has grown.</summary>
	public static void TapDay(DateTime day) { Tap(LevelScene.CalendarDayPoint(day)); }

	/// <summary>The pop-up showing (its prefab's name), or null.</summary>
	public static string Popup()
	{
		GameObject p = CalendarController.instance != null ? CalendarController.instance.currentPopup : null;
		return p != null ? p.name.Replace("(Clone)", "") : null;
	}

	public static string PopupPrize() { return CalendarController.instance.currentPopup.GetComponent<CalendarPopUp>().prizeRenderer.sprite.name; }

	/// <summary>Closes the pop-up showing with its cancel button.</summary>
	public static void Cancel()
	{
		Tap(LevelScene.PopupCancel);
		Assert.Null(Popup());
	}

	/// <summary>A day's tile in the open calendar.</summary>
	public static CalendarDay Tile(DateTime day)
	{
		foreach (CalendarDay d in UnityEngine.Object.FindObjectsOfType<CalendarDay>()) if (d.date == day.Date) return d;
		return null;
	}

	/// <summary>The prize a day's tile shows in the open calendar.</summary>
	public static string TilePrize(DateTime day) { return Tile(day).prizeAnimObject.GetComponent<SpriteRenderer>().sprite.name; }

	/// <summary>Runs until the level of a day has been built (it prints LEVEL yyMMdd).</summary>
	public static bool LevelBuiltFor(DateTime day, int after)
	{
		return GameRun.RunUntil(() => GameRun.Log.ToString().IndexOf("LEVEL " + Key(day), after, StringComparison.Ordinal) >= 0, 10f);
	}

	public static List<string> ChunkNames()
	{
		List<string> names = new List<string>();
		foreach (TileMap t in Level.instance.chunks) names.Add(t.name);
		return names;
	}
}

public class CalendarTests
{
	// ------------------------------------------------------------------ J6: the calendar of past days
	[Fact]
	public void TheCogOpensTheCalendarAndAnEarlierUnplayedDayIsPlayedFromItsSeedAfterAnAd()
	{
		AdsRun.ToLevel();	// from the start: the title screen starts the ads
		List<string> todays = CalendarPath.ChunkNames();
		DateTime day = CalendarPath.Today.AddDays(-1);
		if (day.Month != CalendarPath.Today.Month) CalendarPath.LastPlayed(day);
		CalendarPath.Open();
		Assert.Contains("[screen] calendar open", GameRun.Log.ToString());
		Assert.Equal(0f, Time.timeScale);

		CalendarPath.TapDay(day);
		Assert.Equal("PopupUnlock", CalendarPath.Popup());
		Assert.Equal("popup_prize_locked", CalendarPath.PopupPrize());

		int mark = GameRun.Log.ToString().Length;
		CalendarPath.Tap(LevelScene.PopupUnlock);
		Assert.True(CalendarPath.LevelBuiltFor(day, mark), "the unlocked day's level is not built");
		string log = GameRun.Log.ToString().Substring(mark);
		Assert.Contains("[Ads] show rewarded", log);
		Assert.True(log.IndexOf("[Ads] show rewarded", StringComparison.Ordinal) < log.IndexOf("LEVEL " + CalendarPath.Key(day), StringComparison.Ordinal));
		Assert.Equal(0, PlayerPrefs.GetInt(CalendarPath.Key(day), -1));
		Assert.Equal(day, Globals.lastPlayedDay.Date);
		List<string> unlocked = CalendarPath.ChunkNames();
		Assert.NotEqual(todays, unlocked);

		// the same day built straight from its seed gives the same chunks
		Globals.RefreshSeed(day);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level");
		mark = GameRun.Log.ToString().Length;
		Assert.True(CalendarPath.LevelBuiltFor(day, mark));
		Assert.Equal(unlocked, CalendarPath.ChunkNames());
	}

	[Fact]
	public void TheBackButtonClosesTheCalendarAndTheLevelGoesOn()
	{
		CalendarPath.StartLevel();
		CalendarPath.Open();
		Assert.False(Player.instance.AllowInput);
		CalendarPath.Tap(LevelScene.CalendarBack);
		Assert.True(GameRun.RunUntil(() => CalendarController.instance == null && UnityEngine.Object.FindObjectOfType<Calendar>() == null, 3f), "the calendar stays open");
		GameRun.Run(0.1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Player.instance.AllowInput);
		Assert.Contains("[screen] calendar closed", GameRun.Log.ToString());
		CalendarPath.Open();
	}

	[Fact]
	public void TheCogOpensTheCalendarWhenTheFadeKeepsItsTiles()
	{
		CalendarPath.StartLevel();
		Assert.True(GameRun.RunUntil(() => Globals.canPressCOG, 5f));
		UnityEngine.Object.FindObjectOfType<IngameCog>().fadeoutObject.destroyOnComplete = false;
		CalendarPath.Open();
	}

	[Fact]
	public void TheDayStatesDecideThePopUp()
	{
		CalendarPath.StartLevel();
		DateTime m = CalendarPath.LastMonth;
		DateTime unplayed = m.AddDays(1), played = m.AddDays(2), restart = m.AddDays(3);
		PlayerPrefs.SetInt(CalendarPath.Key(played), 0);
		PlayerPrefs.SetInt(CalendarPath.Key(restart), 2);
		PlayerPrefs.SetInt(CalendarPath.Key(restart) + "c", 5);
		CalendarPath.LastPlayed(m);
		CalendarPath.Open();

		CalendarPath.TapDay(unplayed);
		Assert.Equal("PopupUnlock", CalendarPath.Popup());
		Assert.Equal("popup_prize_locked", CalendarPath.PopupPrize());
		CalendarPath.Cancel();

		CalendarPath.TapDay(played);
		Assert.Equal("PopupNormal", CalendarPath.Popup());
		Assert.Equal("popup_prize_none", CalendarPath.PopupPrize());
		CalendarPath.Cancel();

		CalendarPath.TapDay(restart);
		Assert.Equal("PopupRestart", CalendarPath.Popup());
		Assert.Equal("popup_prize_silver", CalendarPath.PopupPrize());
		CalendarPath.Cancel();

		// a tap while a pop-up shows reaches no day under it
		CalendarPath.TapDay(played);
		CalendarPath.TapDay(unplayed);
		Assert.Equal("PopupNormal", CalendarPath.Popup());
	}

	[Fact]
	public void AFutureDayCannotBeOpened()
	{
		CalendarPath.StartLevel();
		DateTime tomorrow = CalendarPath.Today.AddDays(1);
		CalendarPath.Open();
		// The calendar shows the current month first; a day after it is not built at all.
		if (tomorrow.Month == CalendarPath.Today.Month)
		{
			CalendarPath.TapDay(tomorrow);
			Assert.Null(CalendarPath.Popup());
			Assert.True(CalendarPath.Tile(tomorrow).ignore);
		}
		// scrolled down to its end (key A), the current month has no arrow on to the next year
		for (int i = 0; i < 30; i++) { StandIn.Engine.QueueKey(Time.unscaledTime, KeyCode.A); GameRun.Run(0.2f); }
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<CalendarArrow>(), a => a.name.StartsWith("ArrowDown"));
	}

	[Fact]
	public void APlayedDayShowsThePrizeItsSavedValueHolds()
	{
		CalendarPath.StartLevel();
		DateTime m = CalendarPath.LastMonth;
		string[] names = { "none", "bronze", "silver", "gold", "fruit" };
		for (int value = 0; value <= 4; value++) PlayerPrefs.SetInt(CalendarPath.Key(m.AddDays(value)), value);
		CalendarPath.LastPlayed(m);
		CalendarPath.Open();

		for (int value = 0; value <= 4; value++)
		{
			DateTime day = m.AddDays(value);
			Assert.Equal("prize_" + names[value], CalendarPath.TilePrize(day));
			CalendarPath.TapDay(day);
			Assert.Equal("PopupNormal", CalendarPath.Popup());
			Assert.Equal("popup_prize_" + names[value], CalendarPath.PopupPrize());
			CalendarPath.Cancel();
		}
		Assert.Equal("prize_none", CalendarPath.TilePrize(m.AddDays(5)));
	}

	[Theory]
	[InlineData(1, false, false)]
	[InlineData(2, false, false)]
	[InlineData(3, true, false)]
	[InlineData(4, true, true)]
	public void SevenDaysInARowOfGoldOrFruitUnlockTheStreakAchievements(int value, bool goingForGold, bool fruitBasket)
	{
		CalendarPath.StartLevel();
		DateTime m = CalendarPath.LastMonth;
		for (int i = 0; i < 7; i++) PlayerPrefs.SetInt(CalendarPath.Key(m.AddDays(i)), value);
		CalendarPath.LastPlayed(m);
		CalendarPath.Open();
		Assert.Equal(goingForGold, PlayerPrefs.GetInt("ACHIEVEMENT_Going_For_Gold", -1) == 1);
		Assert.Equal(fruitBasket, PlayerPrefs.GetInt("ACHIEVEMENT_Fruit_Basket", -1) == 1);
	}

	[Fact]
	public void RestartingADayClearsItsKeysAndBuildsItAgain()
	{
		CalendarPath.StartLevel();
		DateTime day = CalendarPath.LastMonth.AddDays(4);
		string key = CalendarPath.Key(day);
		PlayerPrefs.SetInt(key, 2);
		PlayerPrefs.SetInt(key + "c", 5);
		PlayerPrefs.SetInt(key + "f", 12);
		PlayerPrefs.SetInt(key + "g", 1);
		CalendarPath.LastPlayed(day);
		CalendarPath.Open();
		CalendarPath.TapDay(day);
		Assert.Equal("PopupRestart", CalendarPath.Popup());

		int mark = GameRun.Log.ToString().Length;
		CalendarPath.Tap(LevelScene.PopupReset);
		Assert.True(CalendarPath.LevelBuiltFor(day, mark), "the restarted day's level is not built");
		Assert.False(PlayerPrefs.HasKey(key + "c"));
		Assert.False(PlayerPrefs.HasKey(key + "f"));
		Assert.False(PlayerPrefs.HasKey(key + "g"));
		Assert.Equal(2, PlayerPrefs.GetInt(key));
	}

	[Fact]
	public void TheTvShowsTomorrowsThemeAndTheClockTheTimeLeftToday()
	{
		CalendarPath.StartLevel();
		GameRun.Run(0.2f);
		Tv tv = UnityEngine.Object.FindObjectOfType<Tv>();
		Assert.NotNull(tv);
		Level.Theme tomorrow = Level.instance.CalculateTheme(Globals.lastClickedDay.AddDays(1));
		Assert.Equal("tv_" + Level.instance.GetThemePrefix(tomorrow), tv.anim.animationSprites[0].name);
		Assert.Equal("tv_tomorrow", tv.anim.animationSprites[31].name);

		NewLevelClock clock = GameObject.FindGameObjectWithTag("Clock").GetComponent<NewLevelClock>();
		DateTime now = Globals.getCurrentTime();
		int hours = (new DateTime(now.Year, now.Month, now.Day, 23, 59, 59) - now).Hours;
		int shown = Digit(clock.hours, 1) * 10 + Digit(clock.hours, 0);
		Assert.InRange(shown, hours - 1, hours);
	}

	/// <summary>The digit a NumberComponent shows at a place (0 the ones), read from its digit sprite.</summary>
	static int Digit(NumberComponent n, int place)
	{
		string name = n.sprites[place].GetComponent<SpriteRenderer>().sprite.name;
		return name[name.Length - 1] - '0';
	}

	[Fact]
	public void LeavingTheGameAndComingBackOpensTheCalendarWithTheQuitAndResumeEvents()
	{
		StartPath.ToLevel();
		Assert.True(GameRun.RunUntil(() => Globals.canPressCOG, 5f));
		StandIn.Engine.QueuePause(Time.unscaledTime);
		Assert.True(GameRun.RunUntil(() => CalendarController.instance != null, 3f), "coming back does not open the calendar" + GameRun.Log);
		Assert.Contains("level_quit", GameRun.Log.ToString());
		Assert.Contains("LoadedFrom=RESUME", GameRun.Log.ToString());
	}

	// ------------------------------------------------------------------ J5: cups and presents
	[Fact]
	public void BankedCupsReachingEightGiveAPresentThatTheGiftReveals()
	{
		CalendarPath.StartLevel();
		CharacterManager cm = CharacterManager.instance;
		int characters = cm.unlockedCharacters.Count, selfies = cm.unlockedSelfies.Count;
		PlayerPrefs.SetInt("bb", 1);	// the bronze cup, as the checkpoint leaves it
		CalendarPath.Open();
		Assert.Equal(2, PlayerPrefs.GetInt("bb"));
		// a player's first cup fills the meter
		Assert.Equal(8, cm.CurrentCups);
		Assert.Equal(1, cm.CurrentLevel);
		bool character = cm.unlockedCharacters.Count == characters + 1;
		Assert.True(character || cm.unlockedSelfies.Count == selfies + 1, "no present was unlocked");

		Assert.True(GameRun.RunUntil(() => CalendarPath.Popup() == "PopupPresent", 20f), "the full bar opens no present");
		CalendarBigGift gift = CalendarController.instance.currentPopup.GetComponentInChildren<CalendarBigGift>();
		CalendarPath.Tap(LevelScene.PresentGift);
		Assert.True(GameRun.RunUntil(() => gift.okButton.activeSelf, 3f), "the gift does not open");
		if (character) Assert.Equal(cm.GetLatestCharacterUnlock().nameSprite, gift.titleRenderer.sprite);
		CalendarPath.Tap(LevelScene.PresentOK);
		Assert.Null(CalendarPath.Popup());
		Assert.Equal(character ? 1 : 0, PlayerPrefs.GetInt("newcharacters", 0));
	}

	[Fact]
	public void AfterTheFirstPresentEveryEighthCupGivesTheNext()
	{
		CalendarPath.StartLevel();
		CharacterManager cm = CharacterManager.instance;
		Assert.True(cm.AddCups(1));
		Assert.Equal(8, cm.CurrentCups);
		Assert.False(cm.AddCups(7));
		Assert.Equal(1, cm.CurrentLevel);
		Assert.True(cm.AddCups(1));
		Assert.Equal(16, cm.CurrentCups);
		Assert.Equal(2, cm.CurrentLevel);
		Assert.Equal(16, PlayerPrefs.GetInt("currentCups"));
	}

	// ------------------------------------------------------------------ J9: characters
	[Fact]
	public void ACharacterChosenOnTheCharacterScreenIsSavedAndPlaysTheNextLevel()
	{
		CalendarPath.StartLevel();
		CharacterManager cm = CharacterManager.instance;
		cm.unlockCharacterWithIndex(3);	// as a present gives it
		cm.saveCharactersAndSelfies();
		CalendarPath.Open();

		CalendarPath.Tap(LevelScene.CalendarCharacters);
		Assert.NotNull(CharacterSelector.instance);
		Assert.Equal(cm.characterPacks[0].portrait, CharacterSelector.instance.portrait.sprite);
		CalendarPath.Tap(LevelScene.CharacterRight);
		Assert.Equal(cm.characterPacks[3].portrait, CharacterSelector.instance.portrait.sprite);
		CalendarPath.Tap(LevelScene.CharacterOK);
		Assert.Null(CharacterSelector.instance);
		Assert.Equal(3, PlayerPrefs.GetInt("currentCharacter"));

		// the next level: today's tile, OK
		CalendarPath.TapDay(CalendarPath.Today);
		Assert.Equal("PopupNormal", CalendarPath.Popup());
		int mark = GameRun.Log.ToString().Length;
		CalendarPath.Tap(LevelScene.PopupOK);
		Assert.True(CalendarPath.LevelBuiltFor(CalendarPath.Today, mark));
		GameRun.Run(0.2f);
		Assert.Equal(cm.characterPacks[3].runningAnim[0], Player.instance.runningSprites[0]);
		Assert.Equal(cm.characterPacks[3].jumpSprite, Player.instance.jumpSprites[0]);
	}

	[Fact]
	public void BuyingACharacterFailsThroughTheStoreAndUnlocksNothing()
	{
		CalendarPath.StartLevel();
		CharacterManager cm = CharacterManager.instance;
		int unlocked = cm.unlockedCharacters.Count;
		string saved = PlayerPrefs.GetString("ld_unlockedCharacters");
		CalendarPath.Open();
		CalendarPath.Tap(LevelScene.CalendarCharacters);
		CalendarPath.Tap(LevelScene.CharacterRight);
		CharacterSelector cs = CharacterSelector.instance;
		Assert.Equal(Color.black, cs.portrait.color);
		Assert.True(cs.buttonBuy.activeSelf);
		Assert.NotEqual("...", cs.price.GetComponent<TextComponentImage>().text);

		int mark = GameRun.Log.ToString().Length;
		CalendarPath.Tap(LevelScene.CharacterBuy, 1f);
		Assert.Contains("[iap] Purchase failed", GameRun.Log.ToString().Substring(mark));
		Assert.False(cs.processingIAP);
		Assert.Equal(Color.black, cs.portrait.color);
		Assert.Equal(unlocked, cm.unlockedCharacters.Count);
		Assert.Equal(saved, PlayerPrefs.GetString("ld_unlockedCharacters"));
	}
}
