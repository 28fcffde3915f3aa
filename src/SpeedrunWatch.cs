/*
 * Drives the in-game speedrun watch from SpeedrunMode's static events. Every timer change
 * reformats the text, and a new record plays a two-stage scale effect. When the leaderboard is
 * available, the top entry's name is also shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpeedrunWatch : MonoBehaviour
{
    public Text timerText;

    [Header("New Record Effect")]
    public RectTransform newRecordMain;
    public RectTransform newRecordParent;
    public float appearAnimationTime;
    public float tweenScaleUnit;
    public float tweenScaleDuration;

    [Header("First Position Name")]
    public Text firstNameText;

    private void OnEnable()
    {
        SpeedrunMode.onChangeTimerEvent += UpdateTimerText;
        SpeedrunMode.onNewRecordEvent += NewRecord;
    }

    private void OnDisable()
    {
        SpeedrunMode.onChangeTimerEvent -= UpdateTimerText;
        SpeedrunMode.onNewRecordEvent -= NewRecord;
    }

    private void Start()
    {
        // Collapses the record badge to zero height and depth until a new record grows it.
        newRecordParent.transform.localScale = new Vector3(1, 0);
        CheckDisplayFirstName();
    }

    private void UpdateTimerText(float newTime)
    {
        timerText.text = Speedrun.GetTextTimeFormat(newTime, Speedrun.TimeFormat.INCLUDE_FRACTION);
    }

    private void NewRecord()
    {
        // The badge first grows to full size over appearAnimationTime. Then the inner badge pulses
        // between its current scale and tweenScaleUnit without end.
        newRecordParent.transform.DOScale(Vector3.one, appearAnimationTime).OnComplete(delegate()
        {
            newRecordMain.transform.DOScale(Vector3.one * tweenScaleUnit, tweenScaleDuration).SetLoops(-1, LoopType.Yoyo);
        });
    }

    private void CheckDisplayFirstName()
    {
        if (!ShouldDisplayFirstName())
        {
            return;
        }

        LeaderboardEntryData firstPosition = LeaderboardManager.instance.GetFirstPosition();
        firstNameText.enabled = true;
        firstNameText.text = firstPosition.name;
    }

    private bool ShouldDisplayFirstName()
    {
        return SpeedrunLeaderboard.IsEnabled() && LeaderboardManager.instance;
    }
}
