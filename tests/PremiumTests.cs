/*
 * Tests the store-facing side of the game: purchases tapped in the no-ads banner, the VIP upsell,
 * its info pop-up and the character screen must fail through the store and unlock nothing, while
 * products that TestStore marks owned before the level loads must remove interstitials, give
 * premium checkpoints, VIP rooms, doubled cups and unlocked characters. Each test drives the game
 * through GameRun, AdsRun and CalendarPath, then checks the log, PlayerPrefs and the managers'
 * flags. The theories run each case once owned and once not, through Owned. Ownership is shared
 * store state, so Dispose clears it after every test.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine;
using Xunit;

public class PremiumTests : IDisposable
{
	// nothing marked owned here reaches the next test
	public void Dispose() { TestStore.Clear(); }

	/// <summary>
	/// Both IDs are worked out once. The weekly subscription ID is the one that the banner and the
	/// free-trial button both try to buy.
	/// </summary>
	static readonly string RemoveAds = GameServices.GetRemoveAdsProductID(GameServices.RemoveAdsIDs.NEW_ID);
	static readonly string Subscription = GameServices.GetSubscriptionID(PremiumSubscription.Type.WEEKLY);

	/// <summary>
	/// An empty array lets the not-owned case start the level with nothing owned at all.
	/// </summary>
	static string[] Owned(bool owned, string id) { return owned ? new[] { id } : new string[0]; }

	/// <summary>
	/// Half a second of play after the tap lets the store's failure line and any screen change
	/// appear before the asserts read them.
	/// </summary>
	static void Tap(Vector2 at)
	{
		GameRun.Tap(at.x, at.y);
		GameRun.Run(0.5f);
	}

	/// <summary>
	/// Checks every sign of ownership: no completed purchase in the log, no removed ads, no
	/// subscription in the prefs, BASIC premium state and no "true" under AdsRemoved.
	/// </summary>
	static void AssertNothingOwned()
	{
		Assert.Equal(0, AdsRun.Count("[iap] Purchase complete"));
		Assert.False(AdsManager.instance.AreAdsRemoved());
		Assert.False(PremiumSubscription.IsPrefsSubscriptionActive());
		Assert.Equal(PremiumStatus.State.BASIC, PremiumStatus.GetCurrentPremiumState());
		Assert.NotEqual("true", PlayerPrefs.GetString("AdsRemoved"));
	}

	[Fact]
	public void PurchasesTappedOnTheNoAdsBannerAndTheVIPPopUpsFailThroughTheStoreAndUnlockNothing()
	{
		AdsRun.Fresh();
		GameRun.Start("Level");
		GameRun.Run(1f);

		// four game ends bring an interstitial, after which the no-ads banner comes down
		for (int i = 0; i < 4; i++) AdsManager.instance.EndOfGame();
		Assert.True(GameRun.RunUntil(() => GameRun.Log.ToString().Contains("[screen] no-ads banner shown"), 8f));
		Tap(LevelScene.NoAdsBannerAt());
		// The trailing comma makes the match end at the ID, so a longer ID that starts with the
		// same text is not counted.
		Assert.Equal(1, AdsRun.Count("[iap] Purchase failed: " + Subscription + ","));

		// the fourth ad is the VIP upsell, with its plan buttons
		for (int ad = 2; ad <= 4; ad++)
		{
			// Each of the three rounds ends four games and runs four seconds for the interstitial
			// to play.
			for (int i = 0; i < 4; i++) AdsManager.instance.EndOfGame();
			GameRun.Run(4f);
		}
		Assert.Equal(3, AdsRun.Count(AdsRun.Interstitial));
		Assert.True(LevelScene.VipUpsell.IsAnyVIPUpsellActive());
		Tap(LevelScene.VipFreeTrialButton);
		Tap(LevelScene.VipMonthlyButton);
		Tap(LevelScene.VipYearlyButton);
		// Two weekly failures: one from the banner earlier and one from the free trial, which uses
		// the same ID.
		Assert.Equal(2, AdsRun.Count("[iap] Purchase failed: " + Subscription + ","));
		Assert.Equal(1, AdsRun.Count("[iap] Purchase failed: " + GameServices.GetSubscriptionID(PremiumSubscription.Type.MONTHLY) + ","));
		Assert.Equal(1, AdsRun.Count("[iap] Purchase failed: " + GameServices.GetSubscriptionID(PremiumSubscription.Type.YEARLY) + ","));

		// its info pop-up offers the same plans; closing it ends the intermission
		Tap(LevelScene.VipInfoButton);
		Assert.False(LevelScene.VipUpsell.IsAnyVIPUpsellActive());
		Assert.Contains("[screen] VIP pop-up INFO shown", GameRun.Log.ToString());
		Tap(LevelScene.VipYearlyButton);
		// The yearly count goes from 1 to 2, since the info pop-up's yearly button asks for the
		// same product again.
		Assert.Equal(2, AdsRun.Count("[iap] Purchase failed: " + GameServices.GetSubscriptionID(PremiumSubscription.Type.YEARLY) + ","));
		Tap(LevelScene.VipCloseButton);
		GameRun.Run(3f);
		Assert.Contains("[screen] VIP pop-up INFO closed", GameRun.Log.ToString());
		Assert.False(GameServices.isIntermisisonScreenOpen);

		AssertNothingOwned();
	}

	[Fact]
	public void ASubscribersCharactersButtonOpensItsOfferWhosePurchaseFails()
	{
		AdsRun.ToLevel();
		CalendarPath.Open();
		CalendarPath.Tap(LevelScene.CalendarCharacters);
		// left of the first character: the last of the subscribers' characters, locked
		CalendarPath.Tap(LevelScene.CharacterLeft);
		Assert.Contains("[screen] character screen shows muscleyolk_portrait (locked)", GameRun.Log.ToString());

		CalendarPath.Tap(LevelScene.CharacterBuy);
		Assert.Contains("[screen] VIP pop-up CHARACTER_MUSCLE shown", GameRun.Log.ToString());
		Assert.True(LevelScene.VipUpsell.IsAnyVIPUpsellActive());
		Tap(LevelScene.VipMonthlyButton);
		Assert.Equal(1, AdsRun.Count("[iap] Purchase failed: " + GameServices.GetSubscriptionID(PremiumSubscription.Type.MONTHLY) + ","));
		Tap(LevelScene.VipCloseButton);
		Assert.False(LevelScene.VipUpsell.IsAnyVIPUpsellActive());
		Assert.DoesNotContain("Exception", GameRun.Log.ToString());
		AssertNothingOwned();
	}

	static int Interstitials(int deaths)
	{
		// Counting the difference keeps interstitials from earlier in the test out of the result.
		int before = AdsRun.Count(AdsRun.Interstitial);
		for (int i = 0; i < deaths; i++) AdsRun.Die();
		GameRun.Run(3f);
		return AdsRun.Count(AdsRun.Interstitial) - before;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RemoveAdsOwnedRemovesTheInterstitialsAndGivesThePremiumCheckpoints(bool owned)
	{
		AdsRun.ToLevel(Owned(owned, RemoveAds));
		Assert.Equal(owned, AdsManager.instance.AreAdsRemoved());
		Assert.Equal(owned ? PremiumStatus.State.NEW_PREMIUM : PremiumStatus.State.BASIC, PremiumStatus.GetCurrentPremiumState());

		List<string> checkpoints = new List<string>();
		// Only chunks marked as checkpoints are checked, and their names depend on the remove-ads
		// purchase alone.
		foreach (Level.CHUNK_DEF def in Level.instance.levelChunks) if (def.isCheckpoint) checkpoints.Add(def.name);
		Assert.NotEmpty(checkpoints);
		Assert.All(checkpoints, name => Assert.Equal(owned ? "Levels/checkpoint_premium" : "Levels/checkpoint", name));

		// Four deaths give one interstitial without the purchase and none with it.
		Assert.Equal(owned ? 0 : 1, Interstitials(4));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnActiveSubscriptionDoublesCupsAndOpensTheVIPRoomAndTheSpecialCharacters(bool owned)
	{
		AdsRun.ToLevel(Owned(owned, Subscription));
		Assert.Equal(owned, PremiumSubscription.IsPrefsSubscriptionActive());
		Assert.Equal(owned ? PremiumStatus.State.VIP_SUBSCRIPTION : PremiumStatus.State.BASIC, PremiumStatus.GetCurrentPremiumState());
		Assert.Equal(owned, AdsManager.instance.AreAdsRemoved());

		// the VIP rooms at checkpoints 5, 10 and 15
		int vipRooms = 0;
		foreach (Level.CHUNK_DEF def in Level.instance.levelChunks) if (def.bonusRoom == Level.BONUS_ROOM.VIP_ROOM) vipRooms++;
		Assert.Equal(owned ? 3 : 0, vipRooms);

		// a player with a cup already, who has just earned the bronze cup at a checkpoint: the calendar banks it
		CharacterManager cm = CharacterManager.instance;
		// One cup is held and the bronze flag "bb" is 1. Opening the calendar banks the cup and
		// sets the flag to 2. Cups end at 2 without the subscription (1 + 1) and at 3 with it, as
		// the new cup counts double.
		cm.AddJustCups(1);
		PlayerPrefs.SetInt("bb", 1);
		CalendarPath.Open();
		Assert.Equal(2, PlayerPrefs.GetInt("bb"));
		Assert.Equal(owned ? 3 : 2, cm.CurrentCups);

		// the subscribers' characters
		List<CharacterManager.CharacterPack> special = cm.GetSpecialCharacters();
		Assert.NotEmpty(special);
		// Each special pack must be unlocked exactly when the subscription is owned.
		foreach (CharacterManager.CharacterPack pack in special) Assert.Equal(owned, !cm.IsCharacterLock(pack));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void APastDayNeverPlayedAsksForAnAdUnlessAdsAreRemoved(bool owned)
	{
		AdsRun.ToLevel(Owned(owned, RemoveAds));
		// The last played day is set to the first of last month, so the next day has never been
		// played.
		DateTime day = CalendarPath.LastMonth.AddDays(1);
		CalendarPath.LastPlayed(CalendarPath.LastMonth);
		CalendarPath.Open();
		// the first calendar with ads removed asks for the checkpoint mode
		Assert.Equal(owned, UnityEngine.Object.FindObjectOfType<CalendarPopUpCheckpointMode>() != null);
		// With ads removed, the checkpoint-mode pop-up covers the calendar and must be answered
		// before a day can be tapped.
		if (owned) CalendarPath.Tap(LevelScene.CheckpointModeFree);
		CalendarPath.TapDay(day);
		Assert.Equal(owned ? "PopupNormal" : "PopupUnlock", CalendarPath.Popup());
	}

	[Fact]
	public void ACharacterTheStoreReportsBoughtIsUnlocked()
	{
		AdsRun.ToLevel();
		CharacterManager cm = CharacterManager.instance;
		List<int> sold = new List<int>();
		// Two sold characters are needed: one is bought and the other stays locked as a control.
		for (int i = 0; i < cm.characterPacks.Count; i++) if (!string.IsNullOrEmpty(cm.characterPacks[i].iapName)) sold.Add(i);
		Assert.True(sold.Count >= 2, "no characters are sold");
		int bought = sold[0], other = sold[1];
		Assert.DoesNotContain(bought, cm.unlockedCharacters);

		TestStore.MarkOwned(cm.characterPacks[bought].iapName);
		GameRun.Run(0.5f);

		Assert.Contains(bought, cm.unlockedCharacters);
		// The saved list joins the unlocked indices with '#', so the bought index must appear as
		// one of its parts.
		Assert.Contains(bought.ToString(), PlayerPrefs.GetString("ld_unlockedCharacters").Split('#'));
		Assert.DoesNotContain(other, cm.unlockedCharacters);
		// a character is no remove-ads or subscription purchase
		Assert.False(AdsManager.instance.AreAdsRemoved());
		Assert.False(PremiumSubscription.IsPrefsSubscriptionActive());
	}
}
