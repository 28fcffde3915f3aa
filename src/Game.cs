/*
 * Deletes the three PlayerPrefs entries kept for one day and saves. Each key is the date formatted
 * as a two-digit year, month and day, followed by the suffix c, f or g.
 */
using System;
using UnityEngine;

public static class Game
{
	public static void DeleteLevelData(System.DateTime dateTime)
	{
		string text = dateTime.ToString ("yyMMdd");
		string key = text + "c";
		string key2 = text + "f";
		string key3 = text + "g";
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.DeleteKey(key2);
		PlayerPrefs.DeleteKey(key3);
		PlayerPrefs.Save();
	}
}
