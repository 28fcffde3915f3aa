/*
 * Stores characters and presents as id-plus-unlocked-flag records in private lists, where presents
 * also carry a type and name. A debug method writes each character record to the console.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterDictionary : MonoBehaviour {
	[System.Serializable]
	public struct ID_UNLOCKED{
		public int id;
		public bool unlocked;
		public ID_UNLOCKED(int i, bool u){
			id = i;
			unlocked=u;
		}
	}

	public CharacterManager cm;

	List<ID_UNLOCKED> chrs = new List<ID_UNLOCKED>();
	private List<PRESENT_UNLOCKED> presentsUnlocked = new List<PRESENT_UNLOCKED>();
	private List<PRESENT_UNLOCKED> presentsLocked = new List<PRESENT_UNLOCKED>();

	[System.Serializable]
	public struct PRESENT_UNLOCKED{
		public int id;
		public CharacterManager.PresentType type;
		public bool unlocked;
		public string name;
		public PRESENT_UNLOCKED(int i, CharacterManager.PresentType p, bool u, string n=""){
			id = i;
			unlocked=u;
			type=p;
			name=n;
		}
	}

	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// Logs each character as id:unlocked, for example 3:True, between start and end marker lines
	/// so a single dump stands out in the console.
	/// </summary>
	void debugDict () {
		Debug.Log ("==========================START");
		for (int i = 0; i < chrs.Count; i++) {
			Debug.Log (chrs [i].id+":"+chrs [i].unlocked);
		}
		Debug.Log ("============================END");
	}
}
