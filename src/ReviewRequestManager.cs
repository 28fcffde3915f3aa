/*
 * Counts completed days in PlayerPrefs and raises a static flag when the count passes a stored
 * threshold. dayCompleted advances and saves, and requestReview clears the flag and asks
 * GameServices for the review prompt.
 */
using UnityEngine;

public class ReviewRequestManager : MonoBehaviour
{
    public static bool              reviewRequestAvail = false;
    public static ReviewRequestManager  instance = null;
    
    int _numDaysComplete;
    int _requiredDaysToComplete;

    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        loadData();
    }

    public void loadData()
    {
        // Missing keys read as 0, so a first run starts at 0 and 0.
        _requiredDaysToComplete = PlayerPrefs.GetInt("rrm_reqdays");
        _numDaysComplete        = PlayerPrefs.GetInt("rrm_completedcount");
    }

    public void saveData()
    {
        PlayerPrefs.SetInt("rrm_reqdays", _requiredDaysToComplete);
        PlayerPrefs.SetInt("rrm_completedcount", _numDaysComplete );
    }

    public void resetData()
    {
        _numDaysComplete = 0;
        _requiredDaysToComplete = 0;
        saveData();
    }

    public void dayCompleted()
    {
        ++_numDaysComplete;


        // From 0 and 0, the first day sets the flag and raises the threshold to 3; on day 4 it
        // fires again and moves to 362.
        if (_numDaysComplete > _requiredDaysToComplete)
        {
            reviewRequestAvail = true;
            if (_requiredDaysToComplete < 1)
                _requiredDaysToComplete = 3;
            else
                _requiredDaysToComplete = 30 * 12 + 2; //Wait for a new day after 1year
        }

        saveData();
    }

    public void requestReview()
    {
        reviewRequestAvail = false;
        GameServices.requestInAppReview();
    }
}
