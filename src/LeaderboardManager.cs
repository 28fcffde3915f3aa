/*
 * Keeps a single persistent leaderboard. On Start it parses records from a JSON text asset,
 * creates a fixed pool of hidden entry objects under the vertical group, then sorts the records
 * and fills one pooled entry per record. AddEntry adds an unknown id, or replaces a known id's
 * record only when the new time is lower, and then redraws. GetRank returns a record's position in
 * the sorted list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour {
	public static LeaderboardManager instance;

	public GameObject mainParent;
	public RectTransform verticalGroup;
	public GameObject entryPrefab;

	// SAVE AND LOAD
	[Header("File")]
	public TextAsset leaderboardFile;

	// DATA
	[Header("Entries")]
	public int entriesPoolNumber;

	// PRIVATES
	private const int NO_ENTRY = -1;
	/// <summary>
	/// Sorted by RefreshBoard, so after a refresh a record's index is its rank.
	/// </summary>
	private List<LeaderboardEntryData> dataEntries = new List<LeaderboardEntryData>();
	private List<LeaderboardEntry> visualEntries = new List<LeaderboardEntry>();

	// -- FUNCTIONS ---------------------------------

	private void Awake()
	{
		Singleton();
	}

	private void Start()
	{
		LoadData();

		BuildBoard();
	}

	private void Singleton()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	// SETUP

	private void LoadData()
	{
		// LOAD LEADERBOARD FROM JSON
		dataEntries = JsonHelper.FromJsonList<LeaderboardEntryData>(GetFileData());
	}

	private void BuildBoard()
	{
		// Create amount of entries pool necessary to always fill leaderboard
		for (int i = 0; i < entriesPoolNumber; i++)
		{
			GameObject prefabInstantiated = Instantiate(entryPrefab);

			prefabInstantiated.transform.SetParent(verticalGroup, false);
			prefabInstantiated.SetActive(false);

			LeaderboardEntry leaderboardEntry = prefabInstantiated.GetComponent<LeaderboardEntry>();

			visualEntries.Add(leaderboardEntry);
		}

		// Init Entries data
		RefreshBoard();
	}

	// DATA UPDATE

	private void RefreshBoard()
	{
		// Sorting first makes index i both the display position and the rank passed to Init.
		dataEntries.Sort(LeaderboardEntryData.SortByTime);

		for (int i = 0; i < visualEntries.Count; i++)
		{
			if (i < dataEntries.Count)
			{
				LeaderboardEntry entry = visualEntries[i];
				entry.gameObject.SetActive(true);

				entry.Init(i, dataEntries[i]);
			}
			else
			{
				// Unused slots stay hidden; with 10 pooled entries and 3 records, slots 3 to 9 are
				// hidden.
				visualEntries[i].gameObject.SetActive(false);
			}
		}
	}

	// MAIN FUNCTIONS
	public void AddEntry(LeaderboardEntryData newData)
	{
		int idIndex = FindEntryById(newData.id);

		if (idIndex.Equals(NO_ENTRY)) // NEW ENTRY DATA
		{
			dataEntries.Add(newData);
		}
		else if (dataEntries[idIndex].IsBetterTime(newData)) // IF DATA IS BETTER REPLACE FORMER ONE WITH NEW DATA
		{
			// Stores a new object, so later changes to the caller's instance do not reach the
			// board.
			dataEntries[idIndex] = new LeaderboardEntryData(newData);
		}
		else
		{
			// A slower or equal time for a known id changes nothing and skips the redraw.
			return;
		}

		RefreshBoard();
	}

	private int FindEntryById(string id)
	{
		for (int i = 0; i < dataEntries.Count; i++)
		{
			if (dataEntries[i].id.Equals(id))
			{
				return i;
			}
		}

		return NO_ENTRY;
	}

	public int GetRank(string _id)
	{
		for (int i = 0; i < dataEntries.Count; i++)
		{
			if (dataEntries[i].id.Equals(_id))
			{
				return i;
			}
		}

		return NO_ENTRY;
	}

	public void Show()
	{
		verticalGroup.anchoredPosition = Vector3.zero;

		mainParent.SetActive(true);
	}

	public void Hide()
	{
		mainParent.SetActive(false);
	}

	public string GetFileData()
	{
		return leaderboardFile.text;
	}

	public LeaderboardEntryData GetFirstPosition()
	{
		// Returns the fastest record once the list has been sorted; an empty list makes the
		// indexer throw.
		return dataEntries[0];
	}
}
