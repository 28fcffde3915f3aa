/*
 * Holds one leaderboard record (id, name, time) plus static helpers that sort records by ascending
 * time, turn a zero-based rank into display text and pick layout dimensions by rank.
 */
using System;
using UnityEngine;

[Serializable]
public class LeaderboardEntryData {
	public const int NO_RANK_INDEX = -1;
	private const int STANDARD_ENTRY_DIMENSION = 3;

	public string id;
	public string name;
	public float time;

	/// <summary>
	/// Rows 0 to 2 size the top three places; row 3 is shared by every lower place.
	/// </summary>
	private static LeaderboardEntry.Dimensions[] dimensions = new LeaderboardEntry.Dimensions[] { 
	   	new LeaderboardEntry.Dimensions(80f, 32, 40, 22),	// 1
	   	new LeaderboardEntry.Dimensions(60f, 26, 32, 20),	// 2
	   	new LeaderboardEntry.Dimensions(50f, 20, 26, 18),	// 3
		new LeaderboardEntry.Dimensions(30f, 15, 18, 16)	// 4+
   	};

	public LeaderboardEntryData(string _id, string _name, float _time)
	{
		id = _id;
		name = _name;
		time = _time;
	}

	public LeaderboardEntryData(LeaderboardEntryData leaderboardEntryData)
	{
		id = leaderboardEntryData.id;
		name = leaderboardEntryData.name;
		time = leaderboardEntryData.time;
	}

	public static string GetRankFormat(int rank)
	{
		// Ranks are zero-based, so rank 0 displays as "#1".
		int displayNumber = rank + 1;
		return "#" + displayNumber;
	}

	public static LeaderboardEntry.Dimensions GetDimensions(int rank)
	{
		// Any rank outside 0..2, including NO_RANK_INDEX, uses the shared row; rank 7 gives
		// dimensions[3].
		if (rank >= 0 && rank <= 2)
		{
			return dimensions[rank];
		}

		// OVER 4+ PLAYERS
		return dimensions[STANDARD_ENTRY_DIMENSION];
	}

	public static int SortByTime(LeaderboardEntryData a, LeaderboardEntryData b)
	{
		// Lower times sort first, so the fastest record ends at index 0.
		if (a.time < b.time)
		{
			return -1;
		}
		else if (a.time > b.time)
		{
			return 1;
		}
		else if (a.time == b.time)
		{
			return 1;
		}

		return 0;
	}
}

public static class LeaderboardEntryDataExtensions
{
    public static bool IsBetterTime(this LeaderboardEntryData self, LeaderboardEntryData external)
    {
        // Only a strictly lower external time counts as better; an equal time does not.
        return external.time < self.time;
    }
}
