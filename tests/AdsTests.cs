using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Helpers for the ad and purchase tests.</summary>
public static class AdsRun
{
	/// <summary>A new start: no product owned.</summary>
	public static void Fresh()
	{
		TestStore.Clear();
	}

	public static int Count(string text)
	{
		return Regex.Matches(GameRun.Log.ToString(), Regex.Escape(text)).Count;
	}

	public const string Interstitial = "[Ads] show interstitial";
	public const string Rewarded = "[Ads] show rewarded";

	/// <summary>A death as a spike brings it; runs until the player is back (or a few seconds).</summary>
	public static void Die()
	{
		Assert.True(GameRun.RunUntil(() => Player.instance != null && !Player.instance.dying, 8f), "the player never comes back");
		Player.instance.StartDeath(true);
		Assert.True(GameRun.RunUntil(() => !Player.instance.dying, 8f), "the player never comes back");
	}

	/// <summary>The level reached as a player reaches it, its start-up done; the products given are owned (marked by the test).</summary>
	public static void ToLevel(params string[] owned)
	{
		Fresh();
		foreach (string id in owned) TestStore.MarkOwned(id);
		StartPath.ToLevel();
		Assert.True(GameRun.RunUntil(() => Player.instance != null, 5f));
		GameRun.Run(1f);
	}

	/// <summary>A copy of the server folder whose ads config is the text given.</summary>
	public static string ServerWithAdsConfig(string config)
	{
		string dir = Directory.CreateTempSubdirectory("game-server-").FullName;
		string from = Path.Combine(GameRun.RepoRoot, "stubs", "server");
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(dir, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		File.WriteAllText(Directory.GetFiles(dir, "admob_config.xml", SearchOption.AllDirectories)[0], config);
		return dir;
	}
}

public class AdsTests
{
	[Fact]
	public void EveryFourthDeathBringsAnInterstitialBehindTheIntermissionScreen()
	{
		AdsRun.ToLevel();
		for (int death = 1; death <= 8; death++)
		{
			AdsRun.Die();
			if (death % 4 != 0)
			{
				Assert.False(GameServices.isIntermisisonScreenOpen);
				continue;
			}
			// the intermission screen, then the interstitial two seconds later, then the screen goes
			Assert.True(GameServices.isIntermisisonScreenOpen);
			Assert.True(GameRun.RunUntil(() => AdsRun.Count(AdsRun.Interstitial) == death / 4, 3f), "no interstitial after death " + death);
			Assert.True(GameRun.RunUntil(() => !GameServices.isIntermisisonScreenOpen, 1f));
		}
		Assert.Equal(2, AdsRun.Count(AdsRun.Interstitial));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheAdsConfigFromTheServerIsReadAndABrokenOneIsRejected(bool valid)
	{
		// a delay of 5 s before the interstitial; the broken copy has a header TextValidator refuses
		string config = "<ads>\n<config platform=\"android\">\n<mode>game</mode>\n<display delay=\"5\">onEndScreen</display>\n<enabled>true</enabled>\n</config>\n</ads>\n";
		if (!valid) config = "<?xml version=\"1.0\"?>\n" + config;
		Assert.Equal(valid, TextValidator.isValid(config));

		AdsRun.Fresh();
		GameRun.Start("Level", AdsRun.ServerWithAdsConfig(config));
		GameRun.Run(1f);
		for (int i = 0; i < 4; i++) AdsManager.instance.EndOfGame();
		GameRun.Run(4f);
		Assert.Equal(valid ? 0 : 1, AdsRun.Count(AdsRun.Interstitial));
		GameRun.Run(4f);
		Assert.Equal(1, AdsRun.Count(AdsRun.Interstitial));
	}

	[Fact]
	public void ARewardedAdWatchedAtACheckpointChestOpensTheRoom()
	{
		AdsRun.ToLevel();
		// the game's fast travel to the first checkpoint; the player runs into its ad chest
		Player.instance.FastTravelToNextTrophyChunk();
		// it pauses the game and asks for the ad on behalf of its room
		Assert.True(GameRun.RunUntil(() => Time.timeScale == 0f, 15f), "the player never reaches an ad chest");
		TwoChests room = IcentivizedAdListener.targetChest;
		Assert.NotNull(room);
		Assert.True(GameRun.RunUntil(() => room.checkpointUnlocked, 6f), "the watched ad does not open the room" + GameRun.Log);
		Assert.Equal(1, AdsRun.Count(AdsRun.Rewarded));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(room.isAdChestOpened());
		Assert.True(room.isFruitChestDisabled());
	}

	/// <summary>The save as implode writes it, taken from the plug-in call that uploads it.</summary>
	static string Uploaded()
	{
		Match m = Regex.Match(GameRun.Log.ToString(), "saveData[12]\\(\"([^\"]*)\"\\)", RegexOptions.RightToLeft);
		Assert.True(m.Success, "nothing uploaded" + GameRun.Log);
		return m.Groups[1].Value;
	}

	/// <summary>A device with some days and characters: the cloud plug-in answers both slots empty, the game uploads its save.</summary>
	static string Device(Dictionary<string, int> days, int character)
	{
		AdsRun.Fresh();
		GameRun.Start("Level");
		GameRun.Run(1f);
		foreach (KeyValuePair<string, int> day in days) PlayerPrefsUtil.SetInt(day.Key, day.Value);
		CharacterManager.instance.unlockCharacterWithIndex(character);
		CharacterManager.instance.saveCharactersAndSelfies();
		PlayerPrefsUtil.instance.ProcessLoaded1("");
		PlayerPrefsUtil.instance.ProcessLoaded2("");
		PlayerPrefsUtil.Save();
		return Uploaded();
	}

	static List<string> List(string key) { return new List<string>(PlayerPrefs.GetString(key).Split('#')); }

	[Fact]
	public void TheCloudMergeOfTwoSavesKeepsTheHigherValueOfEachKeyAndUnitesTheLists()
	{
		DateTime today = Globals.getCurrentTime().Date;
		string d1 = today.AddDays(-3).ToString("yyMMdd"), d2 = today.AddDays(-2).ToString("yyMMdd"), d3 = today.AddDays(-1).ToString("yyMMdd");
		string saveA = Device(new Dictionary<string, int> { { d1, 3 }, { d2, 1 } }, 5);
		Assert.Contains("|", saveA);
		Assert.Contains("ld_unlockedCharacters@", saveA);

		string saveB = Device(new Dictionary<string, int> { { d1, 1 }, { d2, 4 }, { d3, 2 } }, 7);
		Assert.Contains(d1 + "#1", saveB);
		// device B hears of the cloud copy A uploaded
		PlayerPrefsUtil.instance.ProcessLoaded1(saveA);

		Assert.Equal(3, PlayerPrefs.GetInt(d1));
		Assert.Equal(4, PlayerPrefs.GetInt(d2));
		Assert.Equal(2, PlayerPrefs.GetInt(d3));
		List<string> unlocked = List("ld_unlockedCharacters"), locked = List("ld_lockedCharacters");
		Assert.Contains("5", unlocked);
		Assert.Contains("7", unlocked);
		Assert.DoesNotContain("5", locked);
		Assert.DoesNotContain("7", locked);
		Assert.Equal(unlocked.Count, new HashSet<string>(unlocked).Count);
		// the character lists the game reads follow the merge, and B's next upload holds it
		Assert.Contains(5, CharacterManager.instance.unlockedCharacters);
		PlayerPrefsUtil.Save();
		string merged = Uploaded();
		Assert.Contains(d1 + "#3", merged);
		Assert.Contains(d3 + "#2", merged);
	}
}
