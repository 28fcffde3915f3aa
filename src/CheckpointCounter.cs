/*
 * Shows a numbered checkpoint marker and awards the day's bronze or silver trophy when the player
 * climbs past it. On the first Update it reads the checkpoint number from the TileMap two levels
 * up and passes it to SetRosetteNumber, which sets the number display and the bunting. Numbers 10
 * and 5 also spawn a trophy object and set prize. After that, each Update checks the player's
 * height against this marker to end an iron suit run, record the last checkpoint visited and
 * unlock skip achievements. When a prize checkpoint is reached, it saves the prize for the played
 * day in PlayerPrefs. The dataSaved flag makes the award happen at most once per instance.
 */
using UnityEngine;
using LeapDay;

public class CheckpointCounter : MonoBehaviour
{
	[Header("Bunting")]
	public SpriteRenderer bunting;
	public Sprite defaultBunting;
	public Sprite bronzeBunting;
	public Sprite silverBunting;

	[Header("Rosette")]
	public SpriteRenderer rosette;
	public Sprite defaultRosette;
	public Sprite bronzeRosette;
	public Sprite silverRosette;

	[Header("Trophy")]
	public SpriteRenderer trophy;
	public Sprite bronzeTrophy;
	public Sprite silverTrophy;

	bool bronzeSharePoint = false;
	bool silverSharePoint = false;
	public bool bronzeShareCalled = false;
	public bool silverShareCalled = false;

	public GameObject bronzeTrophyPrefab;
	public GameObject silverTrophyPrefab;

	private GameObject instantiatedBronzeTrophy;
	private GameObject instantiatedSilverTrophy;

	public bool BronzeShare { get { return bronzeSharePoint; } }
	public bool SilverShare { get { return silverSharePoint; } }

	NumberComponent nc;

	/// <summary>
	/// Shared by every checkpoint and set to 16 - checkpointNumber, which gives back the rosette
	/// number: rosette 10 gives checkpointNumber 6 and stores 10. It stays -100 until a checkpoint
	/// has been passed.
	/// </summary>
	public static int lastCheckpointVisited = -100;


	/// <summary>
	/// Becomes true when the saved data already holds this prize or better, or once the award block
	/// has run, so the award block in Update stops firing.
	/// </summary>
	private bool dataSaved = false;
	/// <summary>
	/// 1 means bronze, 2 means silver and -1 means no prize; compared directly against the value
	/// stored for the day.
	/// </summary>
	private int prize = -1;
	private int checkpointNumber = -1;

	private bool initialised = false;

	private int checkpointNum;

	void Awake ()
	{
		initialised = false;

		nc = GetComponent<NumberComponent>();
		bunting.sprite = defaultBunting;
		rosette.sprite = defaultRosette;

		trophy.enabled = false;
		Level.instance.SetCheckpoints (this);
	}

	public int CheckpointNumber ()
	{
		// Expects the checkpoint to sit two levels under a TileMap and returns -1 when the
		// grandparent has none.
		GameObject parent = transform.parent.parent.gameObject;
		if (parent.GetComponent<TileMap> () != null) {
			return parent.GetComponent<TileMap> ().checkpointNum;
		} else {
			return -1;
		}
	}

	public void SetRosetteNumber (int num)
	{
		nc = GetComponent<NumberComponent>();
		nc.SetNumber (num);

		UpdateBunting (num);

		// Counts the opposite way from the rosette: rosette 10 gives 6 and rosette 5 gives 11.
		// This form is compared with Player.instance.lastUnlockedCheckpoint.
		checkpointNumber = 16 - num;
	}

	void UpdateBunting (int num)
	{
		// Prizes are keyed by the played day as a yyMMdd string; -1 means nothing is stored for
		// that day.
		string dayStr = Globals.lastPlayedDay.ToString ("yyMMdd");
		
		int storedPrize = PlayerPrefs.GetInt (dayStr, -1);
		bronzeSharePoint = false;
		silverSharePoint = false;
		// Only rosettes 10 and 5 carry prizes. Every other number keeps the default sprites and
		// leaves prize at -1.
		if (num == 10) {
			bronzeSharePoint = true;
			bunting.sprite = bronzeBunting;
			rosette.sprite = bronzeRosette;
			// The trophy is placed 32 units above the checkpoint and 1 unit to the right.
			instantiatedBronzeTrophy = Instantiate (bronzeTrophyPrefab, transform.position + new Vector3 (1, 32, 0), Quaternion.identity);
			prize = 1;

			// If the day already holds this prize or a better one (stored 2 at the bronze
			// checkpoint gives 2 >= 1), the trophy skips to its last frame and no new award is
			// made.
			if (storedPrize >= prize) {
				instantiatedBronzeTrophy.GetComponent<TrophyAppear> ().gotoLastFrame ();
				dataSaved = true;
			}
		} else if (num == 5) {
			silverSharePoint = true;
			bunting.sprite = silverBunting;
			rosette.sprite = silverRosette;
			instantiatedSilverTrophy = Instantiate (silverTrophyPrefab, transform.position + new Vector3 (1, 32, 0), Quaternion.identity);
			prize = 2;

			if (storedPrize >= prize) {
				Debug.Log ("SILVER SAVE DATA IS " + storedPrize);
				instantiatedSilverTrophy.GetComponent<TrophyAppear> ().gotoLastFrame ();
				dataSaved = true;
			}
		}
	}

	void Update ()
	{
		// Setup runs here, not in Awake. Without a TileMap, SetRosetteNumber is never called, so
		// prize stays -1 and no award is possible.
		if (!initialised) {
			initialised = true;
			int checkpointNum = 0;
			GameObject go = transform.parent.parent.gameObject;
			if (go.GetComponent<TileMap> () != null) {
				checkpointNum = go.GetComponent<TileMap> ().checkpointNum;
				SetRosetteNumber (checkpointNum);
			}
		}

		// The iron suit is removed once it started below this checkpoint, the player has risen
		// more than 250 units from that start, and the player is more than 16 units above this
		// marker.
		if (!Player.instance.dying && Player.instance.getCurPower () == Player.Power.ironsuit) {
			var startY = Player.instance.getIronSuitStart ().y;
			var top = Player.instance.transform.position.y;
			if (startY < transform.position.y) {
				if (top - startY > 250) {
					if (Player.instance.transform.position.y > transform.position.y + 16) {
						Player.instance.triggerPowerUp (Player.Power.none);
					}
				}
			}
		}

		// While the player is 140 to 340 units above, this check runs every frame, so the
		// achievements below may be requested repeatedly.
		if ((Player.instance.transform.position - transform.position).y > 140) {
			if ((Player.instance.transform.position - transform.position).y < 340) {
				lastCheckpointVisited = 16 - checkpointNumber;
				// The gap between this checkpoint and the last one the player unlocked: 5 or more
				// unlocks one achievement, 10 or more also unlocks the second.
				if ((checkpointNumber - Player.instance.lastUnlockedCheckpoint) >= 5) {
					Achievements.unlockAchievement (Achievements.ACHIEVEMENT.DONT_CHECK_IN);
				}
				if ((checkpointNumber - Player.instance.lastUnlockedCheckpoint) >= 10) {
					Achievements.unlockAchievement (Achievements.ACHIEVEMENT.DONT_GET_THE_CHECK);
				}
			}
		}

		// Fires when the player is within 10 units of this checkpoint's height.
		if (!dataSaved && prize > 0) {
			var dist = (Player.instance.transform.position - transform.position).y;
			if (Mathf.Abs (dist) < 10) {
				string dayStr = Globals.lastPlayedDay.ToString ("yyMMdd");
				
				int storedPrize = PlayerPrefs.GetInt (dayStr, -1);
				if (prize == 1 || prize == 2) {
					SoundManager.instance.playSound ("crowd_start_cheer", 0.8f);
				}
				if (prize == 1 && instantiatedBronzeTrophy != null) {
					instantiatedBronzeTrophy.GetComponent<TrophyAppear> ().startSequence ();
				}
				if (prize == 2 && instantiatedSilverTrophy != null) {
					instantiatedSilverTrophy.GetComponent<TrophyAppear> ().startSequence ();
				}
				// Stores the prize only if it beats the day's saved value; otherwise only a log
				// line is written.
				if (prize > storedPrize) {
					PlayerPrefsUtil.SetInt(dayStr, prize);
					Globals.ChangeDayToPlayTrophyAchieved (Globals.lastPlayedDay);
					Globals.playTrophyAchievedAnim = prize;

					// The banked flags bb, sb, gb and fb are cleared when the banked day is not
					// today's date.
					if (PlayerPrefs.GetString ("bankedday", string.Empty) != Globals.getCurrentTime ().ToString ("yyMMdd")) {
						PlayerPrefs.SetInt ("bb", 0);
						PlayerPrefs.SetInt ("sb", 0);
						PlayerPrefs.SetInt ("gb", 0);
						PlayerPrefs.SetInt ("fb", 0);
						PlayerPrefs.SetString ("bankedday", Globals.getCurrentTime ().ToString ("yyMMdd"));
					}

					bool todaysLeap = Globals.getCurrentTime ().ToString ("yyMMdd") == Globals.lastPlayedDay.ToString ("yyMMdd");
					// A flag already at 2 is left alone. Silver banks both the silver and the
					// bronze flag.
					if (Prizes.AvailableOnAnyDate() || todaysLeap) {
						if (prize == 1) {
							if (PlayerPrefs.GetInt ("bb", 0) != 2) {
								PlayerPrefs.SetInt ("bb", 1);
							}
							GameServices.TrackEventTrophy ("bronze");
						}
						if (prize == 2) {
							if (PlayerPrefs.GetInt ("sb", 0) != 2) {
								PlayerPrefs.SetInt ("sb", 1);
							}
							if (PlayerPrefs.GetInt ("bb", 0) != 2) {
								PlayerPrefs.SetInt ("bb", 1);
							}
							GameServices.TrackEventTrophy ("silver");
						}
						PlayerPrefs.SetString ("bankedday", Globals.getCurrentTime ().ToString ("yyMMdd"));
						PlayerPrefsUtil.Save ();
					}

					if (prize == 1) {
						Achievements.unlockAchievement (Achievements.ACHIEVEMENT.FIRST_BRONZE);
					} else if (prize == 2) {
						Achievements.unlockAchievement (Achievements.ACHIEVEMENT.FIRST_SILVER);
					}
					PlayerPrefsUtil.Save ();
				} else {
					Debug.Log ("##### DATA NOT SAVED: " + prize);
				}
				// Set whether or not anything was stored, so the cheer and trophy sequence play
				// only once.
				dataSaved = true;
			}
		}
	}
}
