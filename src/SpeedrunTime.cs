/*
 * Fills a level summary with the personal record for a given day and with the leaderboard's top
 * entry. Init does nothing when speedrun is disabled. Both times use the three-digit fraction
 * format.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpeedrunTime : MonoBehaviour
{
    [Header("Personal Record")]
    public Text recordText;

    [Header("Leaderboard First Position")]
    public GameObject parentFirstPosition;
    public Text nameFirstText;
    public Text timeFirstText;

    public void Init(DateTime date)
    {
        if (!Speedrun.IsEnabled())
        {
            return;
        }

        CheckRecord(date);
        LoadFirstPosition();
    }

    private void CheckRecord(DateTime date)
    {
        // The text is enabled even when no record exists, in which case it keeps whatever it
        // already shows.
        recordText.enabled = true;
        if (Speedrun.HaveRecord(date))
        {
            float recordTime = Speedrun.GetRecord(date);
            ShowRecord(recordTime);
        }
        else
        {
            Debug.Log("No record find for date: " + date);
        }
    }

    private void ShowRecord(float _recordTime)
    {
        recordText.text = Speedrun.GetTextTimeFormat(_recordTime, Speedrun.TimeFormat.INCLUDE_FRACTION_THREE_DIGITS);
    }

    private void LoadFirstPosition()
    {
        if (!LeaderboardManager.instance)
        {
            return;
        }

        if (!SpeedrunLeaderboard.IsEnabled())
        {
            return;
        }

        // The top-entry panel is activated only when the leaderboard manager exists and the
        // leaderboard is enabled.
        parentFirstPosition.SetActive(true);

        LeaderboardEntryData firstPosition = LeaderboardManager.instance.GetFirstPosition();
        nameFirstText.text = firstPosition.name;
        timeFirstText.text = Speedrun.GetTextTimeFormat(firstPosition.time, Speedrun.TimeFormat.INCLUDE_FRACTION_THREE_DIGITS);
    }
}
