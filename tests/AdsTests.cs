using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using StandIn;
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
		string dir = ServerCopy();
		File.WriteAllText(Directory.GetFiles(dir, "admob_config.xml", SearchOption.AllDirectories)[0], config);
		return dir;
	}

	/// <summary>A copy of the server folder stubs/server.</summary>
	public static string ServerCopy()
	{
		string dir = Directory.CreateTempSubdirectory("game-server-").FullName;
		string from = Path.Combine(GameRun.RepoRoot, "stubs", "server");
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(dir, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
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
	public void AnAdsConfigThatTurnsAdsOffStopsTheInterstitials()
	{
		AdsRun.Fresh();
		GameRun.Start("Level", AdsRun.ServerWithAdsConfig("<ads>\n<config platform=\"android\">\n<enabled>false</enabled>\n</config>\n</ads>\n"));
		GameRun.Run(1f);
		for (int i = 0; i < 4; i++) AdsManager.instance.EndOfGame();
		GameRun.Run(3f);
		Assert.Equal(0, AdsRun.Count(AdsRun.Interstitial));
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

	/// <summary>A run of the level in that save folder (and cloud folder, if any) that types the day codes, then a character's code, on the code keyboard.</summary>
	static void Device(string save, string cloud, int character, params string[] days)
	{
		AdsRun.Fresh();
		GameRun.Start("Level", null, save, cloud);
		SettingsPath.Open();
		foreach (string code in days) SettingsPath.Code(code);
		SettingsPath.Code("chars" + CharacterManager.instance.characterPacks[character].characterName);
		Engine.Shutdown();
	}

	static string Cloud(string cloud)
	{
		string[] slots = Directory.GetFiles(cloud);
		Assert.True(slots.Length == 1, "one slot uploaded" + GameRun.Log);
		return File.ReadAllText(slots[0]);
	}

	static string Pref(List<string> prefs, string key) { return prefs.Find(l => l.StartsWith(key + "\t")).Split('\t')[2]; }

	[Fact]
	public void TwoSavesSharingACloudFolderMergeThroughThePlugInsSlots()
	{
		string cloud = Directory.CreateTempSubdirectory("game-cloud-").FullName;
		string a = Directory.CreateTempSubdirectory("game-save-").FullName, b = Directory.CreateTempSubdirectory("game-save-").FullName;
		// B's own days and character, without a cloud; then A wins days and a character and uploads its save
		Device(b, null, 7, "days160605-160610s", "days160606f");
		Assert.Empty(Directory.GetFiles(cloud));
		Device(a, cloud, 5, "days160601-160605g");
		Assert.Contains("160605#3", Cloud(cloud));

		// B with the cloud: the plug-in answers with A's save, B merges it, B's next save uploads the merge
		Device(b, cloud, 9);
		List<string> prefs = new List<string>(File.ReadAllLines(Path.Combine(b, "prefs.txt")));
		Assert.Contains("160601\ti\t3", prefs);
		Assert.Contains("160605\ti\t3", prefs);
		Assert.Contains("160606\ti\t4", prefs);
		Assert.Contains("160610\ti\t2", prefs);
		string unlocked = Pref(prefs, "ld_unlockedCharacters");
		string[] locked = Pref(prefs, "ld_lockedCharacters").Split('#');
		foreach (string c in new[] { "5", "7", "9" })
		{
			Assert.Contains(c, unlocked.Split('#'));
			Assert.DoesNotContain(c, locked);
		}
		string merged = Cloud(cloud);
		Assert.Contains("160601#3", merged);
		Assert.Contains("160606#4", merged);
		Assert.Contains("ld_unlockedCharacters@" + unlocked + "@", merged);
	}
}
