using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class SpeedrunTests
{
	static string Day { get { return Globals.lastPlayedDay.ToString("yyMMdd"); } }
	static SpeedrunMode Mode { get { return Object.FindObjectOfType<SpeedrunMode>(); } }
	static SpeedrunCanvas Canvas { get { return Object.FindObjectOfType<SpeedrunCanvas>(); } }
	static string TimerText { get { return Canvas.timerText.text; } }
	static bool NewRecordShown { get { return Object.FindObjectOfType<SpeedrunWatch>().newRecordParent.localScale.y > 0f; } }

	/// <summary>
	/// The level as a player reaches it in speedrun mode: the title screen's Speedrun.Enable() has
	/// run, and the custom leaderboard is on or off as the debug panel's toggle sets it.
	/// </summary>
	static void StartLevel(string save, bool leaderboard = true)
	{
		GameRun.Start("Level", null, save);
		Speedrun.Enable();
		SpeedrunLeaderboard.SetLeaderboardPrefs(leaderboard);
		GameRun.Run(1f);
	}

	/// <summary>A race of the given length: started (as the first jump does) and stopped (as the trophy does).</summary>
	static void Race(float seconds)
	{
		Mode.Play();
		GameRun.Run(seconds);
		Mode.Stop();
		GameRun.Run(1f);
	}

	static void Type(string text)
	{
		Engine.QueueType(Time.unscaledTime, text);
		GameRun.Run(0.1f);
	}

	static string NewSave() { return Directory.CreateTempSubdirectory("game-save-").FullName; }

	static Player P { get { return Player.instance; } }

	/// <summary>
	/// From the start, with the debug panel's custom leaderboard switch on in the save: the title
	/// turns speedrun mode on; in the level the clock waits for the first jump, runs through the
	/// climb (the game's fast travel to the final chunk) and stops at the trophy (as the player's
	/// touch presses it), which saves the day's time and its achievements; the name prompt takes a
	/// name of three letters and the rank shows.
	/// </summary>
	[Fact]
	public void AClimbInSpeedrunModeIsTimedFromTheFirstJumpAndItsNameRanked()
	{
		string save = NewSave();
		GameRun.Start("Intro", null, save);
		SpeedrunLeaderboard.SetLeaderboardPrefs(true);
		PlayerPrefs.Save();
		StartPath.ToLevel(save);
		Assert.True(Speedrun.IsEnabled(), "the title screen enables speedrun mode");
		Assert.True(GameRun.RunUntil(() => P != null && P.bottomColliding, 2f));
		GameRun.Run(2f);
		Assert.True(Canvas.mainParentCanvas.activeSelf);
		Assert.Equal("00:00:00", TimerText);

		GameRun.Tap();
		GameRun.Run(1f);
		Assert.NotEqual("00:00:00", TimerText);

		P.FastTravelToFinalTrophyChunk();
		Assert.True(GameRun.RunUntil(() => P.GetCurrentChunkIndex() == Level.LAST_CHUNK_INDEX && P.bottomColliding, 30f));
		GameRun.Run(1f);
		Object.FindObjectOfType<Trophy>().startPressedAnimation();
		GameRun.Run(1f);

		float time = PlayerPrefs.GetFloat(Day + "time", -1f);
		Assert.InRange(time, 10f, 60f);
		Assert.Equal(Speedrun.GetTextTimeFormat(time, Speedrun.TimeFormat.INCLUDE_FRACTION), TimerText);
		Assert.True(NewRecordShown);
		Assert.Equal(1, PlayerPrefs.GetInt("ACHIEVEMENT_First_Gold", 0));
		Assert.Contains("reportAchievement(\"YOUR_ANDROID_ACHIEVEMENT_ID_FIRST_GOLD\")", GameRun.Log.ToString());

		Assert.True(Canvas.namePromptParent.activeSelf);
		Type("a.b");
		Assert.False(Canvas.namePromptButton.interactable);
		Type("dee-1");
		Assert.Equal("DEE", Canvas.namePromptInput.text);
		GameRun.Tap(LevelScene.NameSubmitAt.x, LevelScene.NameSubmitAt.y);
		Assert.False(Canvas.namePromptParent.activeSelf);
		Assert.Equal("#1", Canvas.rankNumberText.text);
	}

	[Fact]
	public void TheDaysRecordIsKeptUntilAFasterFinishBeatsIt()
	{
		string save = NewSave();
		StartLevel(save);
		Assert.False(Speedrun.HaveRecord(Globals.lastPlayedDay));
		Race(2f);
		float first = PlayerPrefs.GetFloat(Day + "time");
		Assert.InRange(first, 1.95f, 2.05f);
		Assert.True(NewRecordShown, "a first finish is the day's record");

		StartLevel(save);
		Race(2f);
		Assert.Equal(first, PlayerPrefs.GetFloat(Day + "time"));
		Assert.False(NewRecordShown, "a tie is no record");

		StartLevel(save);
		Race(3f);
		Assert.Equal(first, PlayerPrefs.GetFloat(Day + "time"));
		Assert.False(NewRecordShown);

		StartLevel(save);
		Race(1f);
		Assert.InRange(PlayerPrefs.GetFloat(Day + "time"), 0.95f, 1.05f);
		Assert.True(NewRecordShown);
	}

	[Theory]
	[InlineData("a1b-2c", "ABC", true)]
	[InlineData(" x_y!", "X_Y", true)]
	[InlineData("éab", "AB", false)]
	[InlineData("abcd", "ABCD", false)]
	public void TheNamePromptKeepsLettersAndTakesThreeOfThem(string typed, string kept, bool accepted)
	{
		StartLevel(NewSave());
		Race(1f);
		Assert.True(Canvas.namePromptParent.activeSelf);
		Assert.False(Canvas.namePromptButton.interactable);
		Type(typed);
		Assert.Equal(kept, Canvas.namePromptInput.text);
		Assert.Equal(accepted, Canvas.namePromptButton.interactable);

		GameRun.Tap(LevelScene.NameSubmitAt.x, LevelScene.NameSubmitAt.y);
		Assert.Equal(!accepted, Canvas.namePromptParent.activeSelf);
		Assert.Equal(accepted, Canvas.rankDisplayParent.activeSelf);
	}

	[Fact]
	public void ADayWithoutAnEventHasNoLeaderboard()
	{
		Assert.Equal(string.Empty, SpeedrunLeaderboard.GetLeaderboardID("190301"));
	}

	[Fact]
	public void WithoutTheCustomLeaderboardAFinishAsksForNoName()
	{
		StartLevel(NewSave(), false);
		Race(1f);
		Assert.True(Speedrun.HaveRecord(Globals.lastPlayedDay));
		Assert.False(Canvas.namePromptParent.activeSelf);
		Assert.True(Globals.IsLeaderboardSubmitComplete());
	}

	/// <summary>
	/// A day resumed at a checkpoint goes on from the time saved with it; the submitted time takes
	/// its place on the shipped board (185.5, 242.25, 301, 365.75, 430.5 s).
	/// </summary>
	[Fact]
	public void AResumedRaceFinishesWithItsSavedTimeAndTheNameGetsItsRank()
	{
		string save = NewSave();
		StartLevel(save);
		Assert.Equal("ACE", Object.FindObjectOfType<SpeedrunWatch>().firstNameText.text);
		PlayerPrefs.SetInt(Day + "c", 5);
		Speedrun.SetCurrentTime(Globals.lastPlayedDay, 250f);
		PlayerPrefs.Save();

		StartLevel(save);
		Assert.Equal("04:10:00", TimerText);
		Race(1f);
		Assert.InRange(PlayerPrefs.GetFloat(Day + "time"), 250.9f, 251.1f);
		Type("you");
		GameRun.Tap(LevelScene.NameSubmitAt.x, LevelScene.NameSubmitAt.y);
		Assert.Equal("#3", Canvas.rankNumberText.text);
	}

	/// <summary>
	/// After a finish and a name, the day's pop-up in the calendar opens the local board: the shipped
	/// entries and the new name at its rank, in order; its back button closes it.
	/// </summary>
	[Fact]
	public void TheDayPopUpsLeaderboardButtonShowsTheBoardWithTheNewName()
	{
		string save = NewSave();
		StartLevel(save);
		PlayerPrefs.SetInt(Day + "c", 5);
		Speedrun.SetCurrentTime(Globals.lastPlayedDay, 250f);
		PlayerPrefs.Save();
		StartLevel(save);
		Race(1f);
		Type("you");
		GameRun.Tap(LevelScene.NameSubmitAt.x, LevelScene.NameSubmitAt.y);

		CalendarPath.Open();
		CalendarPath.TapDay(CalendarPath.Today);
		CalendarPath.Tap(LevelScene.PopupLeaderboard);
		string mine = Speedrun.GetTextTimeFormat(PlayerPrefs.GetFloat(Day + "time"), Speedrun.TimeFormat.INCLUDE_FRACTION);
		Assert.Contains("[screen] leaderboard: 1 ACE 03:05:50, 2 BOB 04:02:25, 3 YOU " + mine + ", 4 CAT 05:01:00, 5 DAN 06:05:75, 6 EVE 07:10:50;", GameRun.Log.ToString());
		CalendarPath.Tap(LevelScene.LeaderboardBackAt);
		Assert.False(LeaderboardManager.instance.mainParent.activeSelf);
	}

	[Fact]
	public void AResumedDayWithoutASavedTimeShowsAClockThatNeverRuns()
	{
		string save = NewSave();
		StartLevel(save);
		PlayerPrefs.SetInt(Day + "c", 5);
		PlayerPrefs.Save();

		StartLevel(save);
		Assert.True(Canvas.mainParentCanvas.activeSelf);
		Race(1f);
		Assert.Equal("00:00:00", TimerText);
		Assert.False(Speedrun.HaveRecord(Globals.lastPlayedDay));
	}

	/// <summary>
	/// A day resumed at a checkpoint with no saved time cannot be timed; the open calendar's speedrun
	/// button clears the day's checkpoint and fruit and starts it again from the bottom, timed.
	/// </summary>
	[Fact]
	public void TheCalendarsSpeedrunRestartStartsTheDayAgainTimed()
	{
		string save = NewSave();
		StartLevel(save);
		PlayerPrefs.SetInt(Day + "c", 5);
		PlayerPrefs.SetInt(Day + "f", 3);
		PlayerPrefs.Save();
		StartLevel(save);
		CalendarPath.Open();
		int after = GameRun.Log.ToString().Length;
		CalendarPath.Tap(LevelScene.SpeedrunRestartAt);
		Assert.True(CalendarPath.LevelBuiltFor(Globals.lastPlayedDay, after), "the level is not built again");
		Assert.False(PlayerPrefs.HasKey(Day + "c"));
		Assert.False(PlayerPrefs.HasKey(Day + "f"));
		GameRun.Run(1f);
		Race(1f);
		Assert.NotEqual("00:00:00", TimerText);
	}

	static int Count(string text, string part)
	{
		int n = 0;
		for (int at = text.IndexOf(part, StringComparison.Ordinal); at >= 0; at = text.IndexOf(part, at + 1, StringComparison.Ordinal)) n++;
		return n;
	}

	/// <summary>
	/// Passing the bronze checkpoint stores its achievement and reports it to the plug-in once, though
	/// the checkpoint asks for "don't check in" on every frame; signing in at the next start's title
	/// screen sends the stored ones again, and only those.
	/// </summary>
	[Fact]
	public void AnAchievementIsStoredReportedOnceAndSentAgainAtSignIn()
	{
		string save = NewSave();
		GameRun.Start("Level", null, save);
		Assert.True(GameRun.RunUntil(() => P != null && P.bottomColliding, 2f));
		P.FastTravelToNextTrophyChunk();
		Assert.True(GameRun.RunUntil(() => PlayerPrefs.GetInt("ACHIEVEMENT_First_Bronze", 0) == 1, 15f), "the bronze checkpoint is not passed");
		GameRun.Run(2f);
		string log = GameRun.Log.ToString();
		Assert.Equal(1, Count(log, "reportAchievement(\"YOUR_ANDROID_ACHIEVEMENT_ID_FIRST_BRONZE\")"));
		Assert.Equal(1, Count(log, "reportAchievement(\"YOUR_ANDROID_ACHIEVEMENT_ID_DONT_CHECK_IN\")"));
		Assert.Equal(1, PlayerPrefs.GetInt("ACHIEVEMENT_Dont_Check_In", 0));
		Assert.False(PlayerPrefs.HasKey("ACHIEVEMENT_First_Gold"));

		GameRun.Start("Intro", null, save);
		StartPath.ToTitle();
		log = GameRun.Log.ToString();
		Assert.Contains("leaderboardSignIn()", log);
		Assert.Equal(1, Count(log, "reportAchievement(\"YOUR_ANDROID_ACHIEVEMENT_ID_FIRST_BRONZE\")"));
		Assert.DoesNotContain("YOUR_ANDROID_ACHIEVEMENT_ID_FIRST_GOLD", log);
	}
}
