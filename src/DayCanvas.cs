/*
 * Fills a day's info canvas. When speedrun is enabled it shows the personal record for a date and
 * the leaderboard's first entry, and it shows one localized day name.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayCanvas : MonoBehaviour
{
    [Header("SPEEDRUN - Personal Record")]

    public Text recordText;

    [Header("SPEEDRUN - Leaderboard First Position")]

    public GameObject parentFirstPosition;
    public Text nameFirstText;
    public Text timeFirstText;

    [Header("LOCALIZATION - Day Name")]

    public GameObject[] dayNames;

    public void CheckSpeedrun(System.DateTime date)
    {
        if (Speedrun.IsEnabled())
        {
            CheckRecord(date);

            LoadFirstPosition();
        }
    }

    void CheckRecord(System.DateTime date)
    {
        // The text is enabled even when there is no record, so in that case it keeps whatever text
        // it already has.
        recordText.enabled = true;

        if (Speedrun.HaveRecord(date))
        {
            float record = Speedrun.GetRecord(date);
            ShowRecord(record);
        }
    }

    private void ShowRecord(float _recordTime)
    {
        recordText.text = Speedrun.GetTextTimeFormat(_recordTime, Speedrun.TimeFormat.INCLUDE_FRACTION_THREE_DIGITS);
    }

    void LoadFirstPosition()
    {
        // The first-place block stays hidden unless a LeaderboardManager exists and the speedrun
        // leaderboard is enabled.
        if (!LeaderboardManager.instance)
        {
            return;
        }

        if (!SpeedrunLeaderboard.IsEnabled())
        {
            return;
        }

        parentFirstPosition.SetActive(true);
        LeaderboardEntryData data = LeaderboardManager.instance.GetFirstPosition();
        nameFirstText.text = data.name;
        timeFirstText.text = Speedrun.GetTextTimeFormat(data.time, Speedrun.TimeFormat.INCLUDE_FRACTION_THREE_DIGITS);
    }

    private void DeactivateMonthNames()
    {
        for (int nameIndex = 0; nameIndex < dayNames.Length; nameIndex++)
        {
            dayNames[nameIndex].SetActive(false);
        }
    }

    /// <summary>
    /// Hides every entry in dayNames and then shows one. dayNameIndex must be a valid index into
    /// dayNames.
    /// </summary>
    public void ActivateDayName(int dayNameIndex)
    {
        DeactivateMonthNames();

        dayNames[dayNameIndex].SetActive(true);
    }
}
