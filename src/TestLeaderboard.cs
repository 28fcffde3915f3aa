/*
 * Test panel that hides itself when the speedrun leaderboard is disabled and wires two buttons:
 * one submits the typed date and score, the other shows the leaderboard.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestLeaderboard : MonoBehaviour
{
    public Text dayText;
    public Text scoreText;

    public Button submitButton;
    public Button showButton;

    void Start()
    {
        CheckVisible();
    }

    void CheckVisible()
    {
        if(!SpeedrunLeaderboard.IsEnabled())
        {
            gameObject.SetActive(false);
        }

        // The buttons are wired even when the panel has just been deactivated.
        SetButtons();
    }
    
    void SetButtons()
    {
        if(submitButton)
        {
            submitButton.onClick.AddListener(() => {
                OnPressSubmitScoreButton();
            });
        }

        if (showButton)
        {
            showButton.onClick.AddListener(() => {
                OnPressShowLeaderboardButton();
            });
        }
    }

    public void OnPressSubmitScoreButton()
    {
        string dateString = dayText.text;
        // Convert.ToInt64 throws a FormatException when the text is not a whole number.
        long score = System.Convert.ToInt64(scoreText.text);
        SpeedrunLeaderboard.SubmitScore(dateString, score);
    }

    public void OnPressShowLeaderboardButton()
    {
        SpeedrunLeaderboard.ShowLeaderboard();
    }
}
