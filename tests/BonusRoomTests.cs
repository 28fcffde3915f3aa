using System;
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The bonus rooms beside the checkpoints (J7, J8): the fruit machine (the DBRO pref the debug panel
/// sets), the VIP room (a subscription), and the slot that holds a won power-up. The player starts at a
/// checkpoint saved earlier today, beside the room, and walks into it by itself.
/// </summary>
public class BonusRoomTests : IDisposable
{
	// The machine's scripts switch every later tween to unscaled time (a static of the tween library,
	// which a new test run does not reset): switched back for the tests that follow.
	public void Dispose() { DG.Tweening.DOTween.defaultTimeScaleIndependent = false; }

	static string Day { get { return DateTime.Now.ToString("yyMMdd"); } }

	/// <summary>A save folder holding the given prefs (the day's checkpoint "c" and fruit "g", the debug switches).</summary>
	static string SaveWith(Dictionary<string, int> prefs)
	{
		// the engine's random numbers (the machine's rolls, its spin time) start the same in every test
		UnityEngine.Random.InitState(1);
		Engine.SavePath = Directory.CreateTempSubdirectory("game-save-").FullName;
		PlayerPrefs.DeleteAll();
		foreach (KeyValuePair<string, int> p in prefs) PlayerPrefs.SetInt(p.Key, p.Value);
		PlayerPrefs.Save();
		return Engine.SavePath;
	}

	/// <summary>The level, started at checkpoint 14 (a fruit-machine checkpoint) with the fruit given and the debug bonus-room switch on.</summary>
	static FruitMachineBonusRoom StartBesideFruitMachine(int fruit)
	{
		GameRun.Start("Level", null, SaveWith(new Dictionary<string, int> { { "DBRO", 1 }, { Day + "c", 14 }, { Day + "g", fruit } }));
		Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<FruitMachineBonusRoom>() != null, 2f), "no fruit-machine room" + GameRun.Log);
		Assert.Equal(fruit, Player.instance.FruitCount);
		return RoomAt(14);
	}

	static FruitMachineBonusRoom RoomAt(int checkpoint)
	{
		foreach (FruitMachineBonusRoom r in UnityEngine.Object.FindObjectsOfType<FruitMachineBonusRoom>())
			if (r.transform.parent.GetComponent<TileMap>().checkpointNum == checkpoint) return r;
		return null;
	}

	/// <summary>Waits until the player runs (rightwards) just short of the machine's button, then taps: the jump bumps it.</summary>
	static void JumpUnderTheButton()
	{
		Player p = Player.instance;
		Assert.True(GameRun.RunUntil(() => p.CurrentHorizontalVel > 0 && p.transform.position.x > -150f && p.transform.position.x < -125f, 10f), "the player never runs under the button");
		GameRun.Tap();
	}

	/// <summary>The machine of the room at checkpoint 14 (the rooms at 3 and 8 have their own).</summary>
	static FruitMachine Machine { get { return RoomAt(14).GetComponentInChildren<FruitMachine>(); } }

	static FruitMachineWheelItem.SelectionType[] Reel(int wheel)
	{
		List<FruitMachineWheelItem.SelectionType> types = new List<FruitMachineWheelItem.SelectionType>();
		foreach (FruitMachineWheelItem item in Machine.wheels[wheel].GetComponentsInChildren<FruitMachineWheelItem>()) types.Add(item.itemType);
		return types.ToArray();
	}

	static bool SlotShows(string name)
	{
		SpriteRenderer sr = LevelScene.BonusRooms.Slot.GetComponent<SpriteRenderer>();
		return sr.enabled && sr.sprite != null && sr.sprite.name.StartsWith("slot_" + name, StringComparison.Ordinal);
	}

	static void TapTheSlot() { GameRun.Tap(LevelScene.BonusRooms.SlotScreenPoint.x, LevelScene.BonusRooms.SlotScreenPoint.y); }

	[Fact]
	public void APlayerSpinsTheFruitMachineForAFruitAndTapsTheWonPowerUpOutOfTheSlot()
	{
		FruitMachineBonusRoom room = StartBesideFruitMachine(5);
		Assert.Null(UnityEngine.Object.FindObjectOfType<VIPBonusRoom>());
		Assert.True(GameRun.RunUntil(() => room.playerInRoom, 5f), "the player never walks into the room");

		JumpUnderTheButton();
		Assert.True(GameRun.RunUntil(() => Player.instance.FruitCount == 4, 1f), "the spin costs no fruit");
		Assert.True(room.treadmillActive);
		// the machine's own switches: this spin wins the magnet
		Machine.setForceWin(FruitMachineWheelItem.SelectionType.magnet);
		Machine.teaseWin = false;
		float reel = Machine.wheels[0].GetComponent<FruitMachineWheel>().getWrapperY();
		GameRun.Run(0.5f);
		Assert.NotEqual(reel, Machine.wheels[0].GetComponent<FruitMachineWheel>().getWrapperY());

		Assert.True(GameRun.RunUntil(() => SlotShows("magnet"), 16f), "no magnet in the slot" + GameRun.Log);
		Assert.Contains("WIN!! POWERUP", GameRun.Log.ToString());
		Assert.False(room.treadmillActive);
		Assert.Equal(4, Player.instance.FruitCount);
		Assert.Equal(Player.Power.none, Player.instance.getCurPower());

		TapTheSlot();
		Assert.Equal(Player.Power.magnet, Player.instance.getCurPower());
	}

	[Fact]
	public void TheMachineIsBuiltAtCheckpoints3And8And14OnlyWithTheBonusRoomSwitchOrTheCasinoTheme()
	{
		StartBesideFruitMachine(1);
		List<int> at = new List<int>();
		foreach (FruitMachineBonusRoom r in UnityEngine.Object.FindObjectsOfType<FruitMachineBonusRoom>()) at.Add(r.transform.parent.GetComponent<TileMap>().checkpointNum);
		at.Sort();
		Assert.Equal(new[] { 3, 8, 14 }, at.ToArray());

		GameRun.Start("Level", null, SaveWith(new Dictionary<string, int> { { Day + "c", 14 } }));
		GameRun.Run(0.5f);
		Assert.Equal(Level.currentTheme == Level.Theme.Casino, UnityEngine.Object.FindObjectOfType<FruitMachineBonusRoom>() != null);
	}

	[Fact]
	public void ASpinCostsOneFruitAndWithNoneLeftTheMachineRefuses()
	{
		FruitMachineBonusRoom room = StartBesideFruitMachine(1);
		Assert.True(GameRun.RunUntil(() => room.playerInRoom, 5f));
		JumpUnderTheButton();
		Assert.True(GameRun.RunUntil(() => Player.instance.FruitCount == 0, 1f), "the spin costs no fruit");
		// a tease: the last reel stops one off, so this spin loses
		Machine.forceWin = false;
		Machine.setTeaseWin();
		Assert.True(GameRun.RunUntil(() => !room.treadmillActive, 16f), "the spin never ends");
		Assert.Contains("YOU LOSE!!!", GameRun.Log.ToString());

		// released from the treadmill, right under the button: a jump bumps it again
		GameRun.Tap();
		Assert.True(GameRun.RunUntil(() => GameRun.Log.ToString().Contains("NOT ENOUGH FRUIT MY FRIEND!"), 1f), "the machine does not refuse");
		GameRun.Run(1f);
		Assert.Equal(0, Player.instance.FruitCount);
		Assert.False(room.treadmillActive);
		Assert.False(SlotShows(""));
	}

	[Fact]
	public void AFruitWinPaysFiveFruit()
	{
		FruitMachineBonusRoom room = StartBesideFruitMachine(2);
		Assert.True(GameRun.RunUntil(() => room.playerInRoom, 5f));
		JumpUnderTheButton();
		Assert.True(GameRun.RunUntil(() => Player.instance.FruitCount == 1, 1f));
		FruitMachineWheelItem.SelectionType fruit = Array.Find(Reel(0), t => t.ToString().StartsWith("fruit_", StringComparison.Ordinal));
		Machine.setForceWin(fruit);
		Machine.teaseWin = false;
		Assert.True(GameRun.RunUntil(() => !room.treadmillActive, 16f), "the spin never ends");
		Assert.Contains("WIN!! FRUIT", GameRun.Log.ToString());
		Assert.True(GameRun.RunUntil(() => Player.instance.FruitCount == 6, 4f), "the prize fruit never arrive: " + Player.instance.FruitCount);
		Assert.False(SlotShows(""));
	}

	[Fact]
	public void TheReelsHoldEightKindsWithOneTopPowerUpAndNeverThePowerUpHeldBefore()
	{
		FruitMachineBonusRoom room = StartBesideFruitMachine(1);
		// a power-up given earlier (as a VIP present gives one) sets the slot's previous type
		EmptySlot.instance.addPowerUp(EmptySlot.PowerUp.SUPER_SHIELD);
		Assert.True(GameRun.RunUntil(() => room.playerInRoom, 5f));
		GameRun.Run(0.1f);

		FruitMachineWheelItem.SelectionType[] reel = Reel(0);
		Assert.Equal(8, reel.Length);
		Assert.Equal(8, new HashSet<FruitMachineWheelItem.SelectionType>(reel).Count);
		Assert.DoesNotContain(FruitMachineWheelItem.SelectionType.superShield, reel);
		Assert.DoesNotContain(FruitMachineWheelItem.SelectionType.none, reel);
		Assert.Single(reel, t => t == FruitMachineWheelItem.SelectionType.ironsuit || t == FruitMachineWheelItem.SelectionType.invicible);
		Assert.Contains(reel, t => t.ToString().StartsWith("fruit_", StringComparison.Ordinal));
		Assert.Equal(reel, Reel(1));
		Assert.Equal(reel, Reel(2));
	}

	[Fact]
	public void TheMagnetFromTheSlotRunsItsFullTimeBesideTheChests()
	{
		// at checkpoint 15 the player runs to and fro in the chest room, past the fruit chest and the ad chest
		GameRun.Start("Level", null, SaveWith(new Dictionary<string, int> { { Day + "c", 15 } }));
		GameRun.Run(0.5f);
		EmptySlot.instance.addPowerUp(EmptySlot.PowerUp.MAGNET);
		Assert.True(GameRun.RunUntil(() => SlotShows("magnet"), 2f), "no magnet in the slot");
		TapTheSlot();
		Assert.Equal(Player.Power.magnet, Player.instance.getCurPower());
		Assert.True(GameRun.RunUntil(() => Player.instance.getCurPower() == Player.Power.none, 32f), "the magnet never runs out");
		Assert.DoesNotContain("Exception", GameRun.Log.ToString());
	}

	[Fact]
	public void WithoutASubscriptionNoCheckpointGetsAVipRoom()
	{
		GameRun.Start("Level", null, SaveWith(new Dictionary<string, int> { { Day + "c", 15 } }));
		GameRun.Run(1f);
		Assert.False(PremiumSubscription.IsPrefsSubscriptionActive());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<VIPBonusRoom>());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<VIPPresent>());
		// the wall where a door would open stays closed: the player keeps to the tower
		Assert.False(GameRun.RunUntil(() => Player.instance.transform.position.x < 0f, 6f));
	}

	[Fact]
	public void WithASubscriptionTheVipPresentGivesAPowerUpOncePerDay()
	{
		TestStore.MarkOwned(GameServices.GetSubscriptionID(PremiumSubscription.Type.MONTHLY));
		try
		{
			string save = SaveWith(new Dictionary<string, int> { { Day + "c", 15 } });
			StartPath.ToLevel(save);
			GameRun.Run(0.5f);
			Assert.True(PremiumSubscription.IsPrefsSubscriptionActive());
			List<int> at = new List<int>();
			foreach (VIPBonusRoom r in UnityEngine.Object.FindObjectsOfType<VIPBonusRoom>()) at.Add(r.transform.parent.GetComponent<TileMap>().checkpointNum);
			at.Sort();
			Assert.Equal(new[] { 5, 10, 15 }, at.ToArray());

			// in the room, a jump under the present bumps it open; its power-up flies into the slot
			Player p = Player.instance;
			Assert.True(GameRun.RunUntil(() => p.CurrentHorizontalVel > 0 && p.transform.position.x > -150f && p.transform.position.x < -125f, 10f), "the player never runs under the present");
			GameRun.Tap();
			Assert.True(GameRun.RunUntil(() => VIPRoomData.GetVIPRoomIsUsed(15), 1f), "the present does not open");
			Assert.Contains("15:1", PlayerPrefs.GetString(Day + "_VIPROOM_STATE"));
			Assert.True(GameRun.RunUntil(() => GameRun.Log.ToString().Contains("prevPowerUpType set"), 4f), "no power-up reaches the slot");
			TapTheSlot();
			Assert.NotEqual(Player.Power.none, p.getCurPower());

			// the same day, the room at that checkpoint has no present any more
			Level.LoadLevelScene();
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectsOfType<VIPBonusRoom>().Length == 3, 3f));
			GameRun.Run(0.5f);
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<VIPPresent>().Length);
		}
		finally
		{
			TestStore.Clear();
		}
	}
}
