using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The way into the game as a player takes it: the Intro, the title screen and its pop-ups, a tap
/// to the level. Other tests may call it to reach the level from the start.
/// </summary>
public static class StartPath
{
	public static CalendarPopUpCheck ShownPopUp()
	{
		foreach (CalendarPopUpCheck p in Object.FindObjectsOfType<CalendarPopUpCheck>()) if (p.IsActive()) return p;
		return null;
	}

	public static bool TitleReady { get { return TitleScreenScene.Loop != null && TitleScreenScene.Loop.activeSelf; } }

	/// <summary>From the Intro to the title screen, once its clip has ended (no tap).</summary>
	public static void ToTitle()
	{
		Assert.True(GameRun.RunUntil(() => GameRun.Scene == "TitleScreen", 15f), "the intro never ends" + GameRun.Log);
		Assert.True(GameRun.RunUntil(() => TitleReady, 5f), "the title clip never ends" + GameRun.Log);
		GameRun.Run(0.5f);
	}

	/// <summary>Taps the button of the pop-up that is showing (where the README says).</summary>
	public static void TapPopUpButton()
	{
		GameRun.Tap(TitleScreenScene.BUTTON_X, TitleScreenScene.BUTTON_Y);
		GameRun.Run(0.5f);
	}

	/// <summary>Starts the game (a new save unless one is given) and plays to the level: the GDPR pop-up accepted if it shows, then a tap on the title.</summary>
	public static void ToLevel(string save = null, string server = null)
	{
		GameRun.Start("Intro", server, save);
		ToTitle();
		if (ShownPopUp() is CalendarPopUpCheckGDPR) TapPopUpButton();
		Assert.Null(ShownPopUp());
		GameRun.Tap();
		Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Level", 5f), "the title tap does not reach the level");
	}
}

public class StartTests
{
	static string NewSave() { return Directory.CreateTempSubdirectory("game-save-").FullName; }

	static string EmptyServer() { return Directory.CreateTempSubdirectory("game-server-").FullName; }

	[Fact]
	public void APlayerGoesFromTheIntroThroughTheGdprPopUpToTheLevel()
	{
		GameRun.Start();
		Assert.Equal("Intro", GameRun.Scene);
		StartPath.ToTitle();
		Assert.IsType<CalendarPopUpCheckGDPR>(StartPath.ShownPopUp());
		StartPath.TapPopUpButton();
		Assert.Null(StartPath.ShownPopUp());
		Assert.True(GDPR.IsAccepted());

		GameRun.Tap();
		Assert.Equal("TitleScreen", GameRun.Scene);
		Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Level", 3f));
		Assert.NotNull(Level.instance);
		Assert.Contains("[scene] Intro", GameRun.Log.ToString());
	}

	[Fact]
	public void OnceAcceptedTheGdprPopUpDoesNotReturn()
	{
		string save = NewSave();
		StartPath.ToLevel(save);
		GameRun.Start("Intro", null, save);
		StartPath.ToTitle();
		Assert.Null(StartPath.ShownPopUp());
		GameRun.Tap();
		Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Level", 3f));
	}

	[Fact]
	public void WithoutInternetThePopUpShowsAndTheTitleTapDoesNothing()
	{
		GameRun.Start("Intro", EmptyServer());
		GDPR.Accept(); // accepted on an earlier run
		StartPath.ToTitle();
		Assert.IsType<CalendarPopUpCheckInternet>(StartPath.ShownPopUp());
		Assert.Equal(InternetConnection.STATE.NO_INTERNET, InternetConnection.currentState);

		GameRun.Tap();
		GameRun.Run(3f);
		Assert.Equal("TitleScreen", GameRun.Scene);

		// Retry asks again, fails again and keeps the pop-up up
		StartPath.TapPopUpButton();
		GameRun.Run(1f);
		Assert.IsType<CalendarPopUpCheckInternet>(StartPath.ShownPopUp());
		GameRun.Tap();
		GameRun.Run(3f);
		Assert.Equal("TitleScreen", GameRun.Scene);
	}

	[Fact]
	public void WhenTheRemoteSettingsTurnTheOSCheckOnTheOSPopUpHoldsTheLevelBackUntilContinue()
	{
		string server = AdsRun.ServerCopy();
		File.WriteAllText(Path.Combine(server, "remote-settings.txt"), "CHECK_MINIMUM_OS_VERSION=true\nUNITY_ANALYTICS_EVENTS_ACTIVE=false\n");
		GameRun.Start("Intro", server);
		GDPR.Accept();
		StartPath.ToTitle();
		Assert.IsType<CalendarPopUpCheckOS>(StartPath.ShownPopUp());
		GameRun.Tap();
		GameRun.Run(3f);
		Assert.Equal("TitleScreen", GameRun.Scene);

		StartPath.TapPopUpButton();
		GameRun.Tap();
		Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Level", 3f));
		// the analytics switch turned off: no event after the settings came
		GameRun.Run(1f);
		string log = GameRun.Log.ToString();
		Assert.DoesNotContain("[Analytics]", log.Substring(log.IndexOf("[RemoteSettings] completed")));
	}

	[Fact]
	public void WhenTheServersDateIsADayOffTheDatePopUpHoldsTheLevelBack()
	{
		StandIn.Engine.ServerDate = System.DateTime.Now.Date.AddDays(-1);
		try
		{
			GameRun.Start();
			GDPR.Accept();
			StartPath.ToTitle();
			Assert.IsType<CalendarPopUpCheckDate>(StartPath.ShownPopUp());
			GameRun.Tap();
			GameRun.Run(3f);
			Assert.Equal("TitleScreen", GameRun.Scene);
		}
		finally { StandIn.Engine.ServerDate = null; }
	}

	[Fact]
	public void WhenTheConnectionComesBackRetryClosesThePopUp()
	{
		string server = EmptyServer();
		GameRun.Start("Intro", server);
		GDPR.Accept();
		StartPath.ToTitle();
		Assert.IsType<CalendarPopUpCheckInternet>(StartPath.ShownPopUp());

		StandIn.Engine.ServerFolder = Path.Combine(GameRun.RepoRoot, "stubs", "server");
		StartPath.TapPopUpButton();
		Assert.True(GameRun.RunUntil(() => StartPath.ShownPopUp() == null, 2f));
		Assert.True(InternetConnection.IsConnected());
		Assert.True(DateCheck.IsDevicesDateCorrect());
		GameRun.Tap();
		Assert.True(GameRun.RunUntil(() => GameRun.Scene == "Level", 3f));
	}

	[Fact]
	public void TheTitleIgnoresTapsBeforeItsClipEndsAndAtTheTopOfTheScreen()
	{
		GameRun.Start();
		GDPR.Accept();
		Assert.True(GameRun.RunUntil(() => GameRun.Scene == "TitleScreen", 15f));
		GameRun.Run(0.5f);
		Assert.False(StartPath.TitleReady);
		GameRun.Tap();
		Assert.True(GameRun.RunUntil(() => StartPath.TitleReady, 5f));
		GameRun.Tap(540f, Screen.height * 0.9f);
		GameRun.Run(3f);
		Assert.Equal("TitleScreen", GameRun.Scene);
	}

	[Fact]
	public void ATapDuringTheIntroGoesToTheTitleAtOnce()
	{
		GameRun.Start();
		GameRun.Run(1f);
		GameRun.Tap();
		Assert.Equal("TitleScreen", GameRun.Scene);
		Assert.True(Globals.secondRun);
	}

	[Fact]
	public void AStartFromTheTitleScreenGoesThroughTheIntro()
	{
		GameRun.Start("TitleScreen");
		GameRun.Run(0.1f);
		Assert.Equal("Intro", GameRun.Scene);
		StartPath.ToTitle();
		Assert.Equal("TitleScreen", GameRun.Scene);
	}
}
