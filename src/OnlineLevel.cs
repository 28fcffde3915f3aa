/*
 * Builds the level list for online play. Load downloads a space-separated list of chunk names,
 * then fetches each chunk's XML one at a time through loadChunk and keeps only the chunks that
 * shouldDiscardThisChunk accepts. Kept chunks are stored by name in ___levels, and ___keys holds
 * the names in download order so GetLevelData, GetLevelName and GetLevelCount can address them by
 * index. shouldDiscardThisChunk judges a chunk against the enemies and trap groups EnemyInstancer
 * has preselected. As a side effect it adds variant enemies to that selection and leaves its
 * findings in static fields that describe the last chunk checked. allLevelsLoaded becomes true
 * once the whole list has been processed.
 */
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

// ------------------------------------ ONLINE LEVEL
public class OnlineLevel : MonoBehaviour
{
	/// <summary>
	/// Chunk XML text keyed by chunk name; Load recreates it, so it is null until Load first runs.
	/// </summary>
	protected Dictionary<string, string> ___levels;
	/// <summary>
	/// Kept chunk names in download order; an index into this list is the level index used by the
	/// getters.
	/// </summary>
	protected List<string> ___keys;
	/// <summary>
	/// Counts every list entry that was not discarded, including empty names, "jump_0" and chunks
	/// whose download failed, so it can exceed GetLevelCount.
	/// </summary>
	public static int numberOfLevelsLoaded = 0;
	/// <summary>
	/// Set by shouldDiscardThisChunk from the chunk's difficulty element; together with the flags
	/// below it describes only the most recent chunk checked.
	/// </summary>
	public static float difficultyOfLastProcessedChunk = 0;
	public static bool lastChunkHadEnemy = false;
	public static bool lastChunkHadTrap = false;
	public static bool lastChunkHadEnemy1 = false;
	public static bool lastChunkHadEnemy2 = false;
	public static bool lastChunkHadEnemy3 = false;
	public static bool lastChunkHadEnemy4 = false;

	public IEnumerator Load()
	{

		___levels = new Dictionary<string, string>();
		___keys = new List<string>();

		// Seconds since a fixed epoch, appended to the URL so each request's query string differs
		// from the last.
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		int timestamp = (int)(DateTime.UtcNow - epochStart).TotalSeconds;

		WWW www = new WWW("http://203.0.113.10/dev/double_jump_platformer/items.php?t=" + timestamp);

		Debug.Log("start time:" + Time.time);
		Debug.Log("Level list downloading");
		
		// Polls once per frame until the request finishes; an error is only logged, and the
		// response text is still split below.
		while (!www.isDone) { yield return null; }
		if (www.error != null) {
			Debug.Log("Error loading level list " + www.error);
		}

		string[] levels = www.text.Split(' ');

		foreach (string chunkName in levels)
		{

			bool levelDiscarded = false;

			// Empty entries from repeated spaces and the "jump_0" chunk are skipped without a
			// download.
			if (chunkName.Length > 0 && chunkName != "jump_0") {
				string result = null;
				// Waits for this chunk before starting the next, so chunks are fetched strictly in
				// sequence; the callback stores null when the request failed.
				yield return StartCoroutine(loadChunk(chunkName, (string value) => { result = value; }));
				Debug.Log("RESULT: " + result);
				if (result != null) {
					if (!shouldDiscardThisChunk(result))
					{
						// Chunk names must be unique, since Dictionary.Add throws on a key already
						// present.
						___levels.Add(chunkName, result);
						___keys.Add(chunkName);
					}else
					{
						levelDiscarded = true;
					}
				}
			}
			// Only a chunk rejected by shouldDiscardThisChunk escapes the count; a failed download
			// still counts.
			if (!levelDiscarded)
			{
				numberOfLevelsLoaded++;
			}
		}

		allLevelsLoaded = true;
	}

	public static bool allLevelsLoaded = false;

	/// <summary>
	/// Reports through the callback because a coroutine cannot return data; the callback receives
	/// the chunk's XML text, or null on a request error.
	/// </summary>
	public IEnumerator loadChunk(string chunkName, Action<string> result)
	{
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		int timestamp = (int)(DateTime.UtcNow - epochStart).TotalSeconds;

		string url = "file://" + Application.dataPath + "/levels/" + chunkName + ".xml";
		Debug.Log("app data path:" + url);
		WWW chunkRequest = new WWW("http://203.0.113.10/dev/double_jump_platformer/levels/" + chunkName + ".xml?"+"param=" + timestamp);
		while (!chunkRequest.isDone) { yield return null; }
		if (chunkRequest.error != null) {
			Debug.Log("Error loading " + url + ":" + chunkRequest.error);
			result(null);
			yield break;
		}
		result(chunkRequest.text);
	}

	/// <summary>
	/// levelIndex must be below GetLevelCount, or the list indexer throws.
	/// </summary>
	public string GetLevelData(int levelIndex)
	{
		return ___levels[___keys[levelIndex]];
	}

	public int GetLevelCount()
	{
		return ___keys.Count;
	}

	public string GetLevelName(int index)
	{
		return ___keys[index];
	}

	/// <summary>
	/// Returns true to reject a chunk. The static flags and difficulty are reset first, so after a
	/// call they describe only this chunk; with no level element the chunk is kept and all flags
	/// stay false.
	/// </summary>
	public static bool shouldDiscardThisChunk(string r)
	{
		bool shouldDiscard = false;
		lastChunkHadEnemy = lastChunkHadTrap = lastChunkHadEnemy1 = lastChunkHadEnemy2 = lastChunkHadEnemy3 = lastChunkHadEnemy4 = false;
		difficultyOfLastProcessedChunk = 0;

		XmlDocument doc = new XmlDocument();
		// With no resolver, external resources referenced by the XML are not fetched while
		// parsing.
		doc.XmlResolver = null;
		doc.LoadXml(r);
		XmlNodeList temp = doc.GetElementsByTagName("level");
		XmlNode n = null;
		if (temp.Count > 0)
		{
			n = temp.Item(0);
		}

		if (n != null)
		{
			foreach (XmlNode node in n.ChildNodes)
			{
				if (node.Name == "enemy")
				{
					bool allPreselected = true;
					lastChunkHadEnemy = true;
					// The properties attribute lists enemy names joined by '#'.
					var enemies = node.Attributes.GetNamedItem("properties").Value.Split('#');
					foreach (string enemy in enemies)
					{
						// Variant names map to a base name in aux, and a variant is appended to
						// the preselection when its base is already selected but the variant is
						// not. For example, "ghostR" checks "ghostL"; if ghostL is preselected and
						// ghostR is not, ghostR is added.
						string aux = enemy;
						if (enemy == "wallplantR")
						{
							aux = "wallplantL";
							if (!EnemyInstancer.instance.isEnemyPreselected("wallplantR") && EnemyInstancer.instance.isEnemyPreselected("wallplantL"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.wallplantR);
							}

						}
						else if (enemy == "cactussmall")
						{
							aux = "cactusmed";
							if (!EnemyInstancer.instance.isEnemyPreselected("cactussmall") && EnemyInstancer.instance.isEnemyPreselected("cactusmed"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.cactussmall);
							}


						}
						else if (enemy == "cactusbig")
						{
							aux = "cactusmed";
							if (!EnemyInstancer.instance.isEnemyPreselected("cactusbig") && EnemyInstancer.instance.isEnemyPreselected("cactusmed"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.cactusbig);
							}


						}
						else if (enemy == "ghostR")
						{
							aux = "ghostL";
							if (!EnemyInstancer.instance.isEnemyPreselected("ghostR") && EnemyInstancer.instance.isEnemyPreselected("ghostL"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.ghostR);
							}


						}
						else if (enemy == "woolyTrunkySr")
						{
							aux = "woolyTrunky";
							if (!EnemyInstancer.instance.isEnemyPreselected("woolyTrunkySr") && EnemyInstancer.instance.isEnemyPreselected("woolyTrunky"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.woolyTrunkySr);
							}


						}
						else if (enemy == "tonguePlantR")
						{
							aux = "tonguePlantL";
							if (!EnemyInstancer.instance.isEnemyPreselected("tonguePlantR") && EnemyInstancer.instance.isEnemyPreselected("tonguePlantL"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.tonguePlantR);
							}

						}
						else if (enemy == "fruitMimicNoStop") 
						{
							aux = "fruitMimic";
							if (!EnemyInstancer.instance.isEnemyPreselected("fruitMimicNoStop") && EnemyInstancer.instance.isEnemyPreselected("fruitMimic") )
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.FruitMimicNoStop);
							}

						}

						//GhostPotRight
						else if (enemy == "GhostPotRight")
						{
							aux = "GhostPotLeft";
							if (!EnemyInstancer.instance.isEnemyPreselected( "GhostPotRight" ) && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotR);

							}

						}
						//GhostPotUp
						else if (enemy == "GhostPotUp")
						{
							aux = "GhostPotLeft";
							if (!EnemyInstancer.instance.isEnemyPreselected("GhostPotUp") && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotU);

							}

						}
						//GhostPotLeftBig
						else if (enemy == "GhostPotLeftBig")
						{
							aux = "GhostPotLeft";
							if (!EnemyInstancer.instance.isEnemyPreselected("GhostPotLeftBig") && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotBigL);

							}

						}
						//GhostPotRightBig
						else if (enemy == "GhostPotRightBig")
						{
							aux = "GhostPotLeft";
							if (!EnemyInstancer.instance.isEnemyPreselected("GhostPotRightBig") && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotBigR);

							}

						}
						//GhostPotUpBig
						else if (enemy == "GhostPotUpBig")
						{
							aux = "GhostPotLeft";
							if (!EnemyInstancer.instance.isEnemyPreselected("GhostPotUpBig") && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotBigU);

							}

						}
						//Eel
						else if(enemy == "eelHoriFirst")
						{
							aux = "eelVertFirst";
							if(!EnemyInstancer.instance.isEnemyPreselected("eelHoriFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelHori);
							}
						}
						else if (enemy == "eelTopLeftFirst")
						{
							aux = "eelVertFirst";
							if (!EnemyInstancer.instance.isEnemyPreselected("eelTopLeftFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelTopLeft);
							}
						}
						else if (enemy == "eelBtmRightFirst")
						{
							aux = "eelVertFirst";
							if (!EnemyInstancer.instance.isEnemyPreselected("eelBtmRightFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelBtmRight);
							}
						}
						else if (enemy == "eelTopRightFirst")
						{
							aux = "eelVertFirst";
							if (!EnemyInstancer.instance.isEnemyPreselected("eelTopRightFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelTopRight);
							}
						}
						else if (enemy == "eelBtmLeftFirst")
						{
							aux = "eelVertFirst";
							if (!EnemyInstancer.instance.isEnemyPreselected("eelBtmLeftFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelBtmLeft);
							}
						}
						//Airball
						else if (enemy == "ABRedBot")
						{
							aux = "ABBlueBot";
							if (!EnemyInstancer.instance.isEnemyPreselected("ABRedBot") && EnemyInstancer.instance.isEnemyPreselected("ABBlueBot"))
							{
								EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.ABRedBot);
							}
						}

						//CHECK IF ENEMY (AUX) HAS BEEN PRESELECTED
						if (EnemyInstancer.instance.isEnemyPreselected(aux))
						{
							// Despite its name, allPreselected stays true only while none of the
							// node's enemies has a preselected base, so one matching enemy keeps
							// the chunk. The matching flag records which of the first four
							// preselected entries it is; a match at index four or later sets none.
							allPreselected = false;
							if (EnemyInstancer.instance.preselectedEnemies[0].name == aux)
							{
								lastChunkHadEnemy1 = true;
							}
							else if (EnemyInstancer.instance.preselectedEnemies[1].name == aux)
							{
								lastChunkHadEnemy2 = true;
							}
							else if (EnemyInstancer.instance.preselectedEnemies[2].name == aux)
							{
								lastChunkHadEnemy3 = true;
							}
							else if (EnemyInstancer.instance.preselectedEnemies[3].name == aux)
							{
								lastChunkHadEnemy4 = true;
							}
						}

					}
					if (allPreselected)
					{
						shouldDiscard = true;
					}
				}

				//DIFFICULTY---------------------------------------
				else if (node.Name == "difficulty")
				{
					// The exact text is compared, and any value other than "0", "0.5", "1" or "2"
					// counts as 1.
					if (node.InnerText == "0")
					{
						difficultyOfLastProcessedChunk = 0;
					}
					else if (node.InnerText == "0.5")
					{
						difficultyOfLastProcessedChunk = 0.5f;
					}
					else if (node.InnerText == "1")
					{
						difficultyOfLastProcessedChunk = 1;
					}
					else if (node.InnerText == "2")
					{
						difficultyOfLastProcessedChunk = 2;
					}
					else
					{
						difficultyOfLastProcessedChunk = 1;
					}
				}
			}
		}

		// Traps are checked only for chunks that passed the enemy test; difficulty and enemy flags
		// are already set either way.
		if (shouldDiscard)
		{
			return shouldDiscard;
		}


		if (n != null)
		{
			foreach (XmlNode node in n.ChildNodes)
			{
				if (node.Name == "traps")
				{
					bool allPreselected = true;
					lastChunkHadTrap = true;
					var traps = node.Attributes.GetNamedItem("properties").Value.Split('#');

					// Rule 0 keeps the chunk if at least one listed trap group is preselected:
					// traps "a#b" with only a preselected is kept. With any other trapRule value
					// than 0 or 1, trap nodes do not affect the result.
					if (Globals.trapRule == 0)
					{
						foreach (string trap in traps)
						{
							if (EnemyInstancer.instance.isTrapGroupPreselected(trap))
							{
								allPreselected = false;
							}
						}

						if (allPreselected)
						{
							shouldDiscard = true;
						}
					}
					else if (Globals.trapRule == 1) 
					{

						// Rule 1 needs every listed group preselected: with "a#b" and only a
						// preselected, b sets shouldDiscard.
						foreach (string trap in traps)
						{
							if (EnemyInstancer.instance.isTrapGroupPreselected(trap))
							{
								allPreselected = false;
							}
							else
							{
								shouldDiscard = true;
							}
						}
						if (allPreselected)
						{
							shouldDiscard = true;
						}
					}
				}
			}
		}


		return shouldDiscard;
	}

}
