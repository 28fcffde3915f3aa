/*
 * Keeps one persistent object that mirrors selected integer PlayerPrefs into the static pp
 * dictionary and exchanges them with a two-slot cloud save through GameServices. On Awake the
 * first instance fills pp from PlayerPrefs and requests data with GameServices.loadData.
 * ProcessLoaded1 and ProcessLoaded2 each receive one slot's text, pick which slot this device
 * writes to, and merge the values into PlayerPrefs. Save turns pp and the character and selfie
 * lists into one string through implode and uploads it only after a slot has been picked. GetInt
 * reads pp before PlayerPrefs, and SetInt writes to both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class PlayerPrefsUtil : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake; any later copy destroys itself, and the static Save dereferences
	/// this field, so Save needs Awake to have run.
	/// </summary>
	public static PlayerPrefsUtil instance;

	/// <summary>
	/// 0 until a ProcessLoaded call picks a slot, then 1 or 2; delayedSave uploads nothing while it
	/// is 0.
	/// </summary>
	public int usingSlot;
	public long slot1secs;
	public long slot2secs;

    	/// <summary>
    	/// -1 until the matching ProcessLoaded call runs; each slot's handler reads the other
    	/// slot's value to tell whether both slots have arrived before comparing their ages.
    	/// </summary>
    	public int slot1 = -1;
	public int slot2 = -1;

	public static Dictionary<string, int> pp = new Dictionary<string, int>();
	public PlayerPrefsUtil() {
	}

	void Awake () {
		// Unity's Object bool conversion is false for a null or destroyed instance, so only the
		// first object keeps itself.
		if (!instance) {
			instance = this;

			DontDestroyOnLoad (gameObject);

			copyPrefs();
			LoadSave();
		} else {
			Destroy(gameObject);
		}
	}

	private void copyPrefs() {
		DateTime baseTime = new DateTime(2016, 5, 11).Date;
		DateTime endTime = Globals.getCurrentTime().Date;

		// Walks day by day from the fixed start date up to and including today; each day's
		// "yyMMdd" key and the same key with "c", "g" and "f" appended are copied only when
		// PlayerPrefs has them, so missing days never get a default 0 in pp.
		for (int i = 0; DateTime.Compare(baseTime.AddDays(i), endTime) <= 0; i++) {
			string date = baseTime.AddDays(i).ToString("yyMMdd");
			string dateCookie = date + "c";
			string dateGold = date + "g";
			string dateFruit = date + "f";

			if (PlayerPrefs.HasKey (date)) {
				pp [date] = PlayerPrefs.GetInt (date, 0);
			}
			if (PlayerPrefs.HasKey (dateCookie)) {
				pp [dateCookie] = PlayerPrefs.GetInt (dateCookie, 0);
			}
			if (PlayerPrefs.HasKey (dateGold)) {
				pp [dateGold] = PlayerPrefs.GetInt (dateGold, 0);
			}
			if (PlayerPrefs.HasKey (dateFruit)) {
				pp [dateFruit] = PlayerPrefs.GetInt (dateFruit, 0);
			}
		}

		if (PlayerPrefs.HasKey ("currentCups")) {
			pp ["currentCups"] = PlayerPrefs.GetInt ("currentCups", 0);
		}
		if (PlayerPrefs.HasKey ("currentCharacter")) {
			pp ["currentCharacter"] = PlayerPrefs.GetInt ("currentCharacter", 0);
		}
		if (PlayerPrefs.HasKey ("currentLevel")) {
			pp ["currentLevel"] = PlayerPrefs.GetInt ("currentLevel", 0);
		}
		if (PlayerPrefs.HasKey ("latestChar")) {
			pp ["latestChar"] = PlayerPrefs.GetInt ("latestChar", 0);
		}
		if (PlayerPrefs.HasKey ("latestSelfie")) {
			pp ["latestSelfie"] = PlayerPrefs.GetInt ("latestSelfie", -1);
		}

		debugPP (pp);
	}
	
	/// <summary>
	/// Merges a key#value block and keeps the larger number: a stored 3 with an incoming 5 becomes
	/// 5, while a stored 7 stays 7. Keys missing locally are written to PlayerPrefs but added to pp
	/// only by a later copyPrefs.
	/// </summary>
	private void updatePrefs(string data) {
		Dictionary<string, int> splitData = new Dictionary<string, int>();
		// explode leaves splitData empty when any value is not an integer or when keys and values
		// are unequal in number, so a malformed block changes nothing.
		explode(data, ref splitData);

		debugPP (splitData);

		foreach(KeyValuePair<string,int> p in splitData) {
			if (PlayerPrefs.HasKey(p.Key)) {
				if (PlayerPrefs.GetInt(p.Key) < p.Value) {
					// latestChar is taken from the loaded data only when it is absent locally; a
					// larger incoming value never replaces a stored one.
					if (p.Key == "latestChar") {
						continue;
					}
					PlayerPrefs.SetInt(p.Key, p.Value);
					if (pp.ContainsKey(p.Key)) {
						pp[p.Key] = p.Value;
					}
				} else {
					
				}
			} else {
				PlayerPrefs.SetInt(p.Key, p.Value);
			}
		}

		PlayerPrefs.Save ();
	}
	
	/// <summary>
	/// Unions each incoming '#' list with the stored one, then removes overlaps so that each item
	/// ends up in only one of the lists.
	/// </summary>
	private void updatePrefsNewCharacters(string data) {
		Dictionary<string, string> splitData = new Dictionary<string, string>();
		explodeCharacters(data, ref splitData);
		
		string uc_newFU = string.Empty;
		string lc_newFU = string.Empty;
		string us_newFU = string.Empty;
		string ls_newFU = string.Empty;
		string as_newFU = string.Empty;

		foreach(KeyValuePair<string,string> p in splitData) {
			if (p.Key == "ld_unlockedCharacters") {
				uc_newFU = mergeTwoLists(PlayerPrefs.GetString("ld_unlockedCharacters"), p.Value);
			}
			if (p.Key == "ld_lockedCharacters") {
				lc_newFU = mergeTwoLists(PlayerPrefs.GetString("ld_lockedCharacters"), p.Value);
			}
			if (p.Key == "ld_unlockedSelfies") {
				us_newFU = mergeTwoLists(PlayerPrefs.GetString("ld_unlockedSelfies"), p.Value);
			}
			if (p.Key == "ld_lockedSelfies") {
				ls_newFU = mergeTwoLists(PlayerPrefs.GetString("ld_lockedSelfies"), p.Value);
			}
			if (p.Key == "ld_availableSelfies") {
				as_newFU = mergeTwoLists(PlayerPrefs.GetString("ld_availableSelfies"), p.Value);
			}
		}

		// Precedence: unlocked characters leave the locked list; for selfies, available and
		// unlocked ones leave the locked list, and unlocked ones leave the available list.
		lc_newFU = substractTwoLists(lc_newFU, uc_newFU);
		ls_newFU = substractTwoLists(ls_newFU, as_newFU);
		ls_newFU = substractTwoLists(ls_newFU, us_newFU);
		as_newFU = substractTwoLists(as_newFU, us_newFU);

		// An empty result is not written, so a list absent from the loaded data keeps its stored
		// string.
		if (lc_newFU != string.Empty) {
			PlayerPrefs.SetString ("ld_lockedCharacters", lc_newFU);
		}

		if (uc_newFU != string.Empty) {
			PlayerPrefs.SetString("ld_unlockedCharacters", uc_newFU);
		}

		if (ls_newFU != string.Empty) {
			PlayerPrefs.SetString ("ld_lockedSelfies", ls_newFU);
		}

		if (us_newFU != string.Empty) {
			PlayerPrefs.SetString ("ld_unlockedSelfies", us_newFU);
		}

		if (as_newFU != string.Empty) {
			PlayerPrefs.SetString ("ld_availableSelfies", as_newFU);
		}

		PlayerPrefs.Save();

		if (CharacterManager.instance != null) {
			CharacterManager.instance.checkIfUpdated();
		}
	}

	/// <summary>
	/// Removes every occurrence of each l2 item from l1 and keeps the order of what is left:
	/// "a#b#a#c" minus "a" gives "b#c".
	/// </summary>
	private string substractTwoLists(string l1, string l2) {
		string[] split1 = l1.Split('#');
		List<string> list1 = new List<string>(split1);

		string[] split2 = l2.Split('#');
		List<string> list2 = new List<string>(split2);

		for (int i = 0; i < list2.Count; i++) {
			int foundIndex = list1.IndexOf (list2 [i]);
			while (foundIndex != -1) {
				list1.RemoveAt (foundIndex);
				foundIndex = list1.IndexOf (list2 [i]);
			}
		}

		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		for (int i = 0; i < list1.Count; i++) {
			sb.Append (list1 [i]);
			if (i != list1.Count - 1) {
				sb.Append ("#");
			}
		}

		return sb.ToString ();
	}

	/// <summary>
	/// Appends the l2 items that are not yet in l1 and keeps any duplicates already in l1: "a#b"
	/// with "b#c" gives "a#b#c". An empty l1 splits to one empty item, so "" with "x" gives "#x".
	/// </summary>
	private string mergeTwoLists(string l1, string l2) {
		string[] split1 = l1.Split ('#');
		List<string> list1 = new List<string>(split1);
		
		string[] split2 = l2.Split ('#');
		List<string> list2 = new List<string>(split2);

		for (int i = 0; i < list2.Count; i++) {
			if (!list1.Contains (list2 [i])) {
				list1.Add (list2 [i]);
			}
		}
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		for (int i = 0; i < list1.Count; i++) {
			sb.Append (list1 [i]);
			if (i != list1.Count - 1) {
				sb.Append ("#");
			}
		}

		return sb.ToString ();
	}
	
	private void debugPP(Dictionary<string,int> t) {
	}

	/**
	 * Creates a string of all the uploadable datapoints*
	 */
	private string implode() {
		// Builds
		// "guid*seconds|k#v#k#v...|ld_unlockedCharacters@list@ld_lockedCharacters@list@...". The
		// seconds count since a fixed date is what the slot handlers compare as slot1secs and
		// slot2secs, and the lists are refreshed first.
		CharacterManager.instance.checkIfUpdated();

		TimeSpan timeSpan = DateTime.Now - new DateTime(2016, 5, 1);

		string res = string.Empty;
		bool first = true;

		res += GUIDHelper.guid;
		res += "*";
		res += ((long)timeSpan.TotalSeconds).ToString();
		res += "|";

		// Dictionary order is not fixed, which does not matter here because explode reads the
		// section as key and value pairs.
		foreach (KeyValuePair<string, int> e in pp) {
			if (!first) {
				res += "#";
			} else {
				first = false;
			}

			res += e.Key;
			res += "#";
			res += e.Value.ToString();	
		}

		res += "|";

		res += "ld_unlockedCharacters";
		res += "@";
		res += CharacterManager.instance.getUnlockedCharactersString ();

		res += "@";

		res += "ld_lockedCharacters";
		res += "@";
		res += CharacterManager.instance.getLockedCharactersString ();

		res += "@";

		res += "ld_lockedSelfies";
		res += "@";
		res += CharacterManager.instance.getLockedSelfiesString ();

		res += "@";

		res += "ld_unlockedSelfies";
		res += "@";
		res += CharacterManager.instance.getUnlockedSelfiesString ();
		
		res += "@";

		res += "ld_availableSelfies";
		res += "@";
		res += CharacterManager.instance.getAvailableSelfiesString ();

		return res;
	}
	
	/**
	 * Transforms a string into a dictionary*
	 */
	private void explode(string s, ref Dictionary<string,int> res) {
		// Even-indexed parts become keys and odd-indexed parts become values: "a#3#b#4" gives a=3
		// and b=4. A trailing key without a value makes the counts differ, and then nothing is
		// added.
		string[] split = s.Split('#');
		bool success = true;

		List<string> keys = new List<string>();
		List<int> values = new List<int>();

		for (int i = 0; i < split.Length; i++) {
			if (i % 2 == 0) {
				keys.Add(split[i]);
			} else {
				int cur = 0;
				if (int.TryParse(split[i], out cur)) {
					values.Add(cur);
				} else {
					success = false;
				}
			}
		}

		if (success) {
			if (keys.Count == values.Count) {
				for (int i = 0; i < keys.Count; i++) {
					try {
						res[keys[i]] = values[i];
					} catch(KeyNotFoundException e) {
		                
					}
				}
			}
		}
	}
	
	//same with explode but with a difference  
	private void explodeCharacters(string s, ref Dictionary<string,string> res) {
		// The same pairing, split on '@' because each value is itself a '#'-joined list; the
		// values are not parsed.
		string[] split = s.Split ('@');
		bool success = true;
		
		List<string> keys = new List<string>();
		List<string> values = new List<string>();

		for (int i = 0; i < split.Length; i++) {
			if (i % 2 == 0) {
				keys.Add(split[i]);
			} else {
				values.Add(split[i]);
			}
		}
		
		if (success) {
			if (keys.Count == values.Count) {
				for (int i = 0; i < keys.Count; i++) {
					try {
						res[keys[i]] = values[i];
					} catch(KeyNotFoundException e) {
		                
					}
				}
			}
		}
	}

	/// <summary>
	/// Does not call PlayerPrefs.Save, so the value reaches disk on a later Save.
	/// </summary>
	public static void SetInt(string k, int v) {
		PlayerPrefs.SetInt(k, v);
		try {
			pp [k] = v;
		} catch (KeyNotFoundException e) {
			
	    }
	}
	
	/// <summary>
	/// pp can hold values newer than what is on disk, so it is checked first; keys it lacks fall
	/// back to PlayerPrefs with default d.
	/// </summary>
	public  static int GetInt(string k, int d = 0) {
		if (pp != null) {
			if (pp.ContainsKey(k)) {
				return pp[k];
			}
		}
			
		return PlayerPrefs.GetInt(k, d);
	}

	/// <summary>
	/// Handles slot 1's text. When it contains '|', split[0] is the "guid*seconds" header. With no
	/// slot picked yet, a guid match claims slot 1; otherwise the header time is stored and, if
	/// slot 2 was already handled (slot2 == 0), the smaller time wins: with slot1secs 100 and
	/// slot2secs 200 this device writes to slot 1.
	/// </summary>
	public void ProcessLoaded1(string s) {
		if (s.IndexOf ("|", StringComparison.CurrentCultureIgnoreCase) > -1) {
			string[] split = s.Split ('|');


			if (usingSlot == 0) {
				if (split.Length == 2) { //without new characters
					// no data in 2
					slot1 = 0;

					string[] slot1header = split [0].Split ('*');

					if (slot1header [0] == GUIDHelper.guid) { // we are using the slot 1
						slot1 = 1;
						usingSlot = 1;
					} else {
						if (slot1header.Length == 2) {
							long newSlot1Secs = 0;
							if (long.TryParse (slot1header [1], out newSlot1Secs)) {
								slot1secs = newSlot1Secs;
							}
						}
						if (slot2 == 0) {
							if (slot1secs < slot2secs) {
								usingSlot = 1;
								slot2 = 1;
							} else {
								usingSlot = 2;
								slot1 = 1;
							}
						}
					}
					
					// The ints are merged whichever slot was picked.
					updatePrefs (split [1]);
				} else if(split.Length == 3) { //with new characters
					slot1 = 0;

					string[] slot1header = split [0].Split ('*');
					
					if (slot1header [0] == GUIDHelper.guid) { // we are using the slot 1
						slot1 = 1;
						usingSlot = 1;
					} else {
						if (slot1header.Length == 2) {
							long newSlot1Secs = 0;
							if (long.TryParse (slot1header [1], out newSlot1Secs)) {
								slot1secs = newSlot1Secs;
							}
						}
						if (slot2 == 0) {
							if (slot1secs < slot2secs) {
								usingSlot = 1;
								slot2 = 1;
							} else {
								usingSlot = 2;
								slot1 = 1;
							}
						}
					}
					
					updatePrefs (split [1]);
					updatePrefsNewCharacters (split [2]);
				}
				
			} else {
				// Once a slot is picked, later loads only merge data and skip the header.
				updatePrefs (split [1]);

				if (split.Length == 3) {
					updatePrefsNewCharacters (split [2]);
				}
			}
		} else { // old way
			// Text without '|' is a bare key#value block with no header, so the choice of slot
			// rests only on the stored times and on whether slot 2 has loaded.
			if (usingSlot == 0) {
			    if (slot2 == -1) {//files should be loaded.
			        slot1 = 0;
			    } else {
			        if (slot1secs < slot2secs) {
			            usingSlot = 1;
			            slot1 = 1;
			        } else {
			            usingSlot = 2;
			            slot1 = 2;
			        }
			    }
			} else {

			}

			updatePrefs (s);
		}

		// Makes CharacterManager re-read the updated prefs.
		reloadSave ();
	}

	/// <summary>
	/// Handles slot 2's text the same way as ProcessLoaded1, with the roles of the slots swapped;
	/// the time in slot 2's header is stored in slot2secs and compared once slot1 is 0.
	/// </summary>
	public void ProcessLoaded2(string s) {
		if (s.IndexOf ("|", StringComparison.CurrentCultureIgnoreCase) > -1) {
			string[] split = s.Split ('|');

			Debug.Log("HAS |");

			if (usingSlot == 0) {
				Debug.Log("A1");

				if (split.Length == 2) { //without new characters
					Debug.Log("B1");

					// no data in 2
					slot2 = 0;

					string[] slot1header = split [0].Split ('*');

					if (slot1header [0] == GUIDHelper.guid) { // we are using the slot 2
						usingSlot = 2;
						slot2 = 1;
					} else {
						if (slot1header.Length == 2) {
							long newSlot2Secs = 0;
							if (long.TryParse (slot1header [1], out newSlot2Secs)) {
								slot2secs = newSlot2Secs;
							}
						}
						if (slot1 == 0) {
							slot2 = 1;

							if (slot1secs < slot2secs) {
								usingSlot = 1;
							} else {
								usingSlot = 2;
							}
						}
					}

					updatePrefs (split [1]);
				} else if(split.Length == 3) { //with new characters
					Debug.Log("B2");

					slot2 = 0;

					string[] slot1header = split [0].Split ('*');
					
					if (slot1header [0] == GUIDHelper.guid) { // we are using the slot 2
						usingSlot = 2;
						slot2 = 1;
					} else {
						if (slot1header.Length == 2) {
							long newSlot2Secs = 0;
							if (long.TryParse (slot1header [1], out newSlot2Secs)) {
								slot2secs = newSlot2Secs;
							}
						}
						if (slot1 == 0) {
							slot2 = 1;
							
							if (slot1secs < slot2secs) {
								usingSlot = 1;
							} else {
								usingSlot = 2;
							}
						}
					}
					
					updatePrefs (split [1]);
					updatePrefsNewCharacters (split [2]);
				}
			} else {
				Debug.Log("A2");
				updatePrefs (split [1]);

				if (split.Length == 3) {
					updatePrefsNewCharacters (split [2]);
				}
			}
		} else { // old way
			if (usingSlot == 0) {
				if (slot1 == -1) {//files should be loaded.
					slot2 = 0;
				} else {
					slot2 = 1;
					
					if (slot1secs < slot2secs) {
						usingSlot = 1;
					} else {
						usingSlot = 2;
					}
				}
			} else {

			}

			updatePrefs (s);
		}

		PlayerPrefs.Save ();

		reloadSave ();
	}

	/// <summary>
	/// Asks GameServices for the saved data and refreshes CharacterManager if it exists.
	/// </summary>
	public static void LoadSave() {
		GameServices.loadData();

        if(CharacterManager.instance) {
            CharacterManager.instance.reloadPrefs ();
        }
    }
	public static void reloadSave() {
		if(CharacterManager.instance) {
			CharacterManager.instance.reloadPrefs ();
		}
	}

    public static void Save () {
		instance.delayedSave ();
    }

	/// <summary>
	/// Writes PlayerPrefs to disk, then rebuilds pp with copyPrefs so that keys written straight to
	/// PlayerPrefs are uploaded too. Nothing is sent until a guid is known and a slot is picked.
	/// </summary>
	public void delayedSave() {
		PlayerPrefs.Save ();

		copyPrefs ();
		
		if (GUIDHelper.guid != string.Empty && usingSlot>0) {
			string data = implode ();
			
			GameServices.saveData(data);
		}
	}
}
