/*
 * Drives the speedrun HUD: it shows or hides the canvas, animates the timer on pause and play,
 * tints it near the level end, replays rollbacks, moves a progress bar, and runs the end-of-race
 * name prompt and rank display. State changes arrive as static events from SpeedrunMode,
 * FinalChunk and Level, subscribed in OnEnable and removed in OnDisable. Update polls the fade,
 * the bar and the rollback every frame. The bar maps the player's level value across sorted
 * checkpoint values onto laid-out UI points, so Start must build both value lists before Update
 * reads them.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpeedrunCanvas : MonoBehaviour
{
    public GameObject mainParentCanvas;
    public Text timerText;
    public Speedrun.TimeFormat timerFormat;
    public Image timerBG;
    public RectTransform parentTimer;
    [Header("Pause Effect")]
    public DotweenHelper.PunchValues pausePunch;
    /// <summary>
    /// Uniform scale the timer snaps to before the pause punch; pauseAlphaValue and pauseDuration
    /// drive the text fade that follows.
    /// </summary>
    public float pauseAlphaValue;
    public float pauseScale;
    public float pauseDuration;
    [Header("Play Effect")]
    public DotweenHelper.PunchValues playPunch;
    public float playAlphaValue;
    public float playScale;
    public float playDuration;
    [Header("Fade Effect")]
    public Color initialTimerColor;
    public Color targetTimerColor;
    public AnimationCurve fadeCurve;
    [Header("Rollback Effect")]
    public RollbackEffect rollbackEffect;
    [Header("Progression Bar")]
    public RectTransform playerProgression;
    public RectTransform startProgression;
    public RectTransform endProgression;
    public RectTransform bronzeProgression;
    public RectTransform silverProgression;
    public RectTransform saveProgression;
    /// <summary>
    /// Spare markers for the older bar. InitCheckpointsProgressionBar takes them from the front and
    /// removes them, so the list shrinks as it is used.
    /// </summary>
    public List<RectTransform> checkpointsProgression;
    [Header("New Progression Bar")]
    public RectTransform startPointProgression;
    public RectTransform endPointProgression;
    /// <summary>
    /// UI points of the new bar, in the same order as the sorted checkpoint values. The first and
    /// last points bound the normalization in LoadFixedCheckpointValues.
    /// </summary>
    public List<RectTransform> allPointsProgression;
    [Header("Name Prompt")]
    public GameObject namePromptParent;
    public InputField namePromptInput;
    public Button namePromptButton;
    [Header("Rank Display")]
    public GameObject rankDisplayParent;
    public Text rankNumberText;

    // Pause Effect
    private Sequence pauseEffectSequence;
    // Play Effect
    private Sequence playEffectSequence;
    // Fade Effect
    private bool fadeTimerActive;

    /// <summary>
    /// Inset at both bar ends: with start at x = -100 and end at 100, markers travel from -98 to
    /// 98.
    /// </summary>
    private const float PROGRESSION_BAR_OFFSET = 2f;
    
    private Speedrun.DebugMode currentDebugMode;
    /// <summary>
    /// Checkpoint, bronze and silver values, sorted and capped with 1. Index i here pairs with
    /// index i in fixedCheckpointValues.
    /// </summary>
    private List<float>     actualCheckpointValues = new List<float>();
    private List<float>     fixedCheckpointValues = new List<float>();

    // Name Prompt
    private const int       NAME_PROMPT_TARGET_LENGTH = 3;
    private const string    REGEX_ONLY_LETTERS_PATTERN = "[^A-Za-z_]"; // Anything but a-z, A-Z or underscore

    /// <summary>
    /// Raised by OnClickSubmit with the filtered name. It is static, so listeners hear every canvas
    /// instance.
    /// </summary>
    public delegate void OnSubmitName(string name);
    public static event OnSubmitName onSubmitName;

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable; without it, a disabled canvas
    /// would still receive events.
    /// </summary>
    private void OnEnable()
    {
        SpeedrunMode.onChangeTimerState += ChangeTimerUI;
        SpeedrunMode.onChangeShowState += ChangeShowUI;
        SpeedrunMode.onChangeRaceState += ChangeRaceUI;
        SpeedrunMode.onChangeTimerEvent += UpdateTimerText;
        FinalChunk.onPlayerEnterLimitEvent += StartFadeTimer;
        FinalChunk.onPlayerExitLimitEvent += EndFadeTimer;
        Level.onSaveCheckpointIndexEvent += NewRefreshSaveProgressionBar;
        currentDebugMode = Speedrun.GetDebugMode();
        SpeedrunMode.rollbackEvent += StartRollbackEffect;
        SpeedrunMode.onRetrieveRank += ShowRank;
    }

    private void OnDisable()
    {
        SpeedrunMode.onChangeTimerState -= ChangeTimerUI;
        SpeedrunMode.onChangeShowState -= ChangeShowUI;
        SpeedrunMode.onChangeRaceState -= ChangeRaceUI;
        SpeedrunMode.onChangeTimerEvent -= UpdateTimerText;
        FinalChunk.onPlayerEnterLimitEvent -= StartFadeTimer;
        FinalChunk.onPlayerExitLimitEvent -= EndFadeTimer;
        Level.onSaveCheckpointIndexEvent -= NewRefreshSaveProgressionBar;
        SpeedrunMode.rollbackEvent -= StartRollbackEffect;
        SpeedrunMode.onRetrieveRank -= ShowRank;
    }

    /// <summary>
    /// Keeps the canvas hidden until a VISIBLE show state arrives.
    /// </summary>
    private void Awake()
    {
        Hide();
    }

    /// <summary>
    /// Runs after Awake, when Level.instance and its checkpoint positions are expected to exist;
    /// Update reads the lists built here.
    /// </summary>
    private void Start()
    {
        InitNewProgressionBar();
    }

    /// <summary>
    /// Fade, bar and rollback follow continuously changing values, so they are polled rather than
    /// event driven.
    /// </summary>
    private void Update()
    {
        ExecuteFadeTimer();
        NewUpdateProgressionBar();
        UpdateRollbackEffect();

        InputDebugProgressionBar();
    }
    
    private void ChangeTimerUI(SpeedrunMode.TimerState newTimerState)
    {
        switch (newTimerState) {
            case SpeedrunMode.TimerState.PAUSE:
                PauseTimerUI();
                break;
            case SpeedrunMode.TimerState.PLAY:
                PlayTimerUI();
                break;
        }
    }

    private void ChangeShowUI(SpeedrunMode.ShowState newShowState)
    {
        switch (newShowState) {
            case SpeedrunMode.ShowState.VISIBLE:
                VisibleShowUI();
                break;
            case SpeedrunMode.ShowState.INVISIBLE:
                InvisibleShowUI();
                break;
        }
    }

    private void ChangeRaceUI(SpeedrunMode.RaceState newRaceState)
    {
        switch (newRaceState) {
            case SpeedrunMode.RaceState.RUNNING:
                RaceRunningUI();
                break;
            case SpeedrunMode.RaceState.FINISH:
                RaceFinishUI();
                break;
        }
    }

    // Pause Effect
    private void PauseTimerUI()
    {
        // Completing the play sequence jumps it to its end, so its scale and alpha tweens don't
        // fight the pause tweens on the same objects.
        if( playEffectSequence != null && playEffectSequence.IsPlaying() ) {
            playEffectSequence.Complete();
        }
        pauseEffectSequence = DOTween.Sequence();
        // Scale is reset before the punch so each pause starts from the same size, wherever an
        // earlier effect left it.
        parentTimer.localScale = Vector3.one * pauseScale;
        pauseEffectSequence.Append(DotweenHelper.DO.PunchScale(parentTimer, pausePunch));
        // Appended, so the fade starts only after the punch finishes.
        pauseEffectSequence.Append(timerText.DOFade(pauseAlphaValue, pauseDuration));
    }

    // Play Effect
    private void PlayTimerUI() {
        // Mirror of the pause case: a running pause sequence is finished before the play effect
        // takes over.
        if( pauseEffectSequence != null && pauseEffectSequence.IsPlaying() ) {
            pauseEffectSequence.Complete();
        }

        playEffectSequence = DOTween.Sequence();
        parentTimer.localScale = Vector3.one * playScale;
        playEffectSequence.Append(DotweenHelper.DO.PunchScale(parentTimer, playPunch));
        playEffectSequence.Append(timerText.DOFade(playAlphaValue, playDuration));
    }

    private void VisibleShowUI()
    {
        Show();
    }

    private void InvisibleShowUI()
    {
        Hide();
    }

    private void RaceRunningUI()
    {

    }

    private void RaceFinishUI()
    {
        // Does nothing when the leaderboard is disabled.
        ShowNamePrompt();
    }

    /// <summary>
    /// Also fed each frame by the rollback effect, so the text can run backwards during a rollback.
    /// </summary>
    private void UpdateTimerText(float newTime)
    {
        timerText.text = Speedrun.GetTextTimeFormat(newTime, timerFormat);
    }

    private void Show() {
        mainParentCanvas.SetActive(true);
    }

    private void Hide()
    {
        mainParentCanvas.SetActive(false);
    }

    // Fade Effect
    private void StartFadeTimer()
    {        
        // Set while the player is inside the final chunk's limit; ExecuteFadeTimer tints only
        // while this is true.
        fadeTimerActive = true;
    }

    private void EndFadeTimer()
    {        
        fadeTimerActive = false;
    }

    private void ExecuteFadeTimer()
    {        
        if( !ShouldFadeTimer() )
            return;

        // The curve reshapes the distance-to-end value. Text and background blend together,
        // showing initialTimerColor at 0 and targetTimerColor at 1; Color.Lerp clamps beyond that.
        float valueProgression = fadeCurve.Evaluate(Level.instance.GetValueDistanceToEnd());
        timerText.color = Color.Lerp(initialTimerColor, targetTimerColor, valueProgression);
        timerBG.color = Color.Lerp(initialTimerColor, targetTimerColor, valueProgression);
    }

    private bool ShouldFadeTimer() {
        return fadeTimerActive;
    }

    // Progression Bar
    private float GetBarProgressionStartXPos()
    {
        return startProgression.localPosition.x + PROGRESSION_BAR_OFFSET;
    }

    private float GetBarProgressionEndXPos()
    {
        return endProgression.localPosition.x - PROGRESSION_BAR_OFFSET;
    }

    /// <summary>
    /// Older bar setup: bronze and silver markers, then one marker per checkpoint. Each call
    /// consumes markers from checkpointsProgression, so a second call has fewer left.
    /// </summary>
    public void InitProgressionBar()
    {
        InitBronzeProgressionBar();
        InitSilverProgressionBar();
        InitCheckpointsProgressionBar();
    }

    private void InitBronzeProgressionBar()
    {
        float distance01 = Level.instance.DistanceToEndOnValues01(Level.instance.bronzeYPos);
        // Every marker uses this mapping: a 0..1 value from Level becomes an x between the inset
        // ends, so 0.25 on a -98..98 bar gives -49.
        float progressionPos = Mathf.Lerp(GetBarProgressionStartXPos(), GetBarProgressionEndXPos(), distance01);
        bronzeProgression.localPosition = new Vector2(progressionPos, bronzeProgression.localPosition.y);
    }

    private void InitSilverProgressionBar()
    {
        float distance01 = Level.instance.DistanceToEndOnValues01(Level.instance.silverYPos);
        float progressionPos = Mathf.Lerp(GetBarProgressionStartXPos(), GetBarProgressionEndXPos(), distance01);
        silverProgression.localPosition = new Vector2(progressionPos, silverProgression.localPosition.y);
    }

    private void InitCheckpointsProgressionBar()
    {        
        // Checkpoints beyond the number of spare markers are skipped, because
        // GetCheckpointProgression then returns null.
        for (int i = 0; i < Level.instance.checkpointsYPos.Count; ++i)
        {            
            CheckpointProgressionBar(Level.instance.checkpointsYPos[i]);
        }
    }

    private void CheckpointProgressionBar(float checkpointYPos)
    {
        RectTransform checkpointProgression = GetCheckpointProgression();
        if( checkpointProgression == null )
            return;

        checkpointProgression.gameObject.SetActive(true);

        float distance01 = Level.instance.DistanceToEndOnValues01(checkpointYPos);
        float progressionPos = Mathf.Lerp(GetBarProgressionStartXPos(), GetBarProgressionEndXPos(), distance01);
        checkpointProgression.localPosition = new Vector2(progressionPos, checkpointProgression.localPosition.y);
    }

    /// <summary>
    /// Pops the first spare marker, or returns null when none remain.
    /// </summary>
    private RectTransform GetCheckpointProgression()
    {
        if( checkpointsProgression.Count <= 0 )
            return null;

        RectTransform checkpointProgression = checkpointsProgression[0];
        checkpointsProgression.RemoveAt(0);

        return checkpointProgression;
    }

    /// <summary>
    /// Places the save marker from the raw level value, without the piecewise mapping of the new
    /// bar.
    /// </summary>
    private void RefreshSaveProgressionBar(float saveYPos)
    {
        saveProgression.gameObject.SetActive(true);
        float distance01 = Level.instance.DistanceToEndOnValues01(saveYPos);
        float progressionPos = Mathf.Lerp(GetBarProgressionStartXPos(), GetBarProgressionEndXPos(), distance01);
        saveProgression.localPosition = new Vector2(progressionPos, saveProgression.localPosition.y);
    }

    private void UpdateProgressionBar()
    {
        // Linear mapping of the player's height; NewUpdateProgressionBar uses the checkpoint-aware
        // mapping instead.
        float distance01 = Level.instance.DistanceToEndOnValues01(Player.instance.transform.position.y);

        float progressionPos = Mathf.Lerp(GetBarProgressionStartXPos(), GetBarProgressionEndXPos(), distance01);
        playerProgression.localPosition = new Vector2(progressionPos, playerProgression.localPosition.y);
    }

    private void InitNewProgressionBar()
    {
        LoadActualCheckpointValues();
        LoadFixedCheckpointValues();
    }

    /// <summary>
    /// Builds the level-side segment bounds: each checkpoint, bronze and silver, sorted, then 1
    /// appended as the finish. Two checkpoints give five values. No 0 is added, so a player below
    /// the first value maps to 0.
    /// </summary>
    private void LoadActualCheckpointValues()
    {
        for (int i = 0; i < Level.instance.checkpointsYPos.Count; ++i)
        {
            float checkpointValue = Level.instance.DistanceToEndOnValues01(Level.instance.checkpointsYPos[i]);
            actualCheckpointValues.Add(checkpointValue);
        }

        float bronzeCheckpointValue = Level.instance.DistanceToEndOnValues01(Level.instance.bronzeYPos);
        actualCheckpointValues.Add(bronzeCheckpointValue);

        float silverCheckpointValue = Level.instance.DistanceToEndOnValues01(Level.instance.silverYPos);
        actualCheckpointValues.Add(silverCheckpointValue);

        actualCheckpointValues.Sort();
        actualCheckpointValues.Add(1f);
    }

    private bool IsFixedCheckpointReady()
    {
        return fixedCheckpointValues.Count > 0;
    }

    /// <summary>
    /// Expresses each point's anchored x relative to the first and last points through
    /// DistanceBetweenValues01. Later calls stop at the guard, so loading from both Start and the
    /// save event adds no duplicates.
    /// </summary>
    private void LoadFixedCheckpointValues()
    {
        if( IsFixedCheckpointReady() )
            return;

        for (int i = 0; i < allPointsProgression.Count; ++i)
        {
            float actualValue = Level.instance.DistanceBetweenValues01(allPointsProgression[0].anchoredPosition.x, allPointsProgression[allPointsProgression.Count - 1].anchoredPosition.x, allPointsProgression[i].anchoredPosition.x);
            fixedCheckpointValues.Add(actualValue);
        }
    }

    /// <summary>
    /// Returns the lower bound of the player's segment. It gives -1 below the first value and the
    /// last index when no segment holds the player. For 0.2, 0.5, 1 and a player at 0.3, it returns
    /// 0.
    /// </summary>
    private int GetLastCheckpointIndex(float _playerValue)
    {
        for (int i = 0; i < actualCheckpointValues.Count; ++i)
        {
            if( i == 0 && _playerValue < actualCheckpointValues[i] ) 
                return -1;

            if( i == (actualCheckpointValues.Count - 1) || (_playerValue > actualCheckpointValues[i] && _playerValue < actualCheckpointValues[i+1]) )
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Returns the segment's upper bound, or -1 once the search reaches the last value. For 0.2,
    /// 0.5, 1, a player at 0.3 gives 1 and a player at 1.2 gives -1.
    /// </summary>
    private int GetNextCheckpointIndex(float _playerValue)
    {
        for (int i = 0; i < actualCheckpointValues.Count; ++i)
        {
            if( i == (actualCheckpointValues.Count - 1) )
                return -1;

            if( _playerValue > actualCheckpointValues[i] && _playerValue < actualCheckpointValues[i + 1] ) 
                return i + 1;
        }
        return -1;
    }

    /// <summary>
    /// Maps the player's level value piecewise onto the fixed UI scale: find the surrounding actual
    /// segment, take how far through it the player is, and lerp the matching fixed values. It
    /// returns 0 before the first value and 1 with no next value.
    /// </summary>
    private float GetPlayerFixedValue01(bool showDebug = false)
    {
        CustomDebugLog("------------------------------------", showDebug);
        float playerIndexActualValue = Level.instance.DistanceToEndOnValues01(Player.instance.transform.position.y);
        CustomDebugLog("--playerIndexActualValue: " + playerIndexActualValue, showDebug);
        CustomDebugLog("----", showDebug);
        int lastIndex = GetLastCheckpointIndex(playerIndexActualValue);
        CustomDebugLog("lastIndex: " + lastIndex, showDebug);
        int nextIndex = GetNextCheckpointIndex(playerIndexActualValue);
        CustomDebugLog("nextIndex: " + nextIndex, showDebug);
        CustomDebugLog("----", showDebug);

        if( lastIndex == -1 )
            return 0f;

        if( nextIndex == -1 )
            return 1f;

        float lastIndexActualValue = actualCheckpointValues[lastIndex];
        CustomDebugLog("lastIndexActualValue: " + lastIndexActualValue, showDebug);
        float nextIndexActualValue = actualCheckpointValues[nextIndex];
        CustomDebugLog("nextIndexActualValue: " + nextIndexActualValue, showDebug);
        CustomDebugLog("----", showDebug);
        // Fixed values are read with the actual list's indices, so fixedCheckpointValues needs at
        // least as many entries.
        float lastIndexFixedValue = fixedCheckpointValues[lastIndex];
        CustomDebugLog("lastIndexFixedValue: " + lastIndexFixedValue, showDebug);
        float nextIndexFixedValue = fixedCheckpointValues[nextIndex];
        CustomDebugLog("nextIndexFixedValue: " + nextIndexFixedValue, showDebug);
        CustomDebugLog("----", showDebug);

        // X% apres le last
        float newActualValue01 = Level.instance.DistanceBetweenValues01(lastIndexActualValue, nextIndexActualValue, playerIndexActualValue);
        CustomDebugLog("---actualValue01: " + newActualValue01, showDebug);
        // Halfway through a segment whose fixed ends are 0.2 and 0.6 gives 0.4, so each segment
        // fills the share of the bar set by its UI points, whatever its length in the level.
        float playerFixedValue01 = Mathf.Lerp(lastIndexFixedValue, nextIndexFixedValue, newActualValue01);
        CustomDebugLog("---->fixedValue01: " + playerFixedValue01, showDebug);

        return playerFixedValue01;
    }

    private void CustomDebugLog(string str, bool active)
    {
        if( !active )
            return;
    }

    private void InputDebugProgressionBar()
    {
    }

    /// <summary>
    /// saveIndex is one-based here: 1 selects the first fixed value, and 0 would be out of range.
    /// </summary>
    private void NewRefreshSaveProgressionBar(int saveIndex)
    {
        saveProgression.gameObject.SetActive(true);
        // The save event can arrive before Start, so fixed values are loaded here if still empty.
        LoadFixedCheckpointValues();
        float distance01 = fixedCheckpointValues[saveIndex - 1];
        float progressionPos = Mathf.Lerp(GetBarProgressionStartXPos(), GetBarProgressionEndXPos(), distance01);
        saveProgression.localPosition = new Vector2(progressionPos, saveProgression.localPosition.y);
    }

    private void NewUpdateProgressionBar()
    {
        float distance01 = GetPlayerFixedValue01();
        float progressionPos = Mathf.Lerp(GetBarProgressionStartXPos(), GetBarProgressionEndXPos(), distance01);
        playerProgression.localPosition = new Vector2(progressionPos, playerProgression.localPosition.y);
    }

    // Rollback Effect
    private void StartRollbackEffect(float _currentTime, float _targetTime)
    {
        rollbackEffect.Start(_currentTime, _targetTime);
    }

    /// <summary>
    /// While a rollback is active, the timer shows its current time each frame; once it stops
    /// updating, the effect is ended.
    /// </summary>
    private void UpdateRollbackEffect()
    {
        if( !rollbackEffect.IsActive() )
            return;
        
        if( rollbackEffect.ShouldUpdate() )
            UpdateTimerText(rollbackEffect.GetCurrentTime());
        else
            EndRollbackEffect();
    }

    private void EndRollbackEffect()
    {
        rollbackEffect.End();
    }

    // Name Prompt
    private bool IsNamePromptActive() {
        return SpeedrunLeaderboard.IsEnabled();
    }

    /// <summary>
    /// Opening the prompt marks name submission as pending in Globals; HideNamePrompt marks it
    /// complete.
    /// </summary>
    private void ShowNamePrompt() {
        if( !IsNamePromptActive() )
            return;

        namePromptParent.SetActive(true);
        Globals.isNameSubmitCompleted = false;
    }

    private void HideNamePrompt()
    {
        if( !IsNamePromptActive() )
            return;

        namePromptParent.SetActive(false);
        Globals.isNameSubmitCompleted = true;
    }

    /// <summary>
    /// Bound to the input field's change callback. The argument is ignored and the field text is
    /// read directly.
    /// </summary>
    public void OnValueChangedNamePrompt(string DUMMY) {
        namePromptInput.text = ValidateNamePrompt(namePromptInput.text);
        namePromptButton.interactable = IsNameCorrect();
    }

    /// <summary>
    /// Uppercases, then strips every character the pattern matches: "ab-1c" becomes "ABC", and
    /// "a_b" becomes "A_B".
    /// </summary>
    private string ValidateNamePrompt(string currentValue) {
        currentValue = currentValue.ToUpper();
        return Regex.Replace(currentValue, REGEX_ONLY_LETTERS_PATTERN, string.Empty);
    }

    /// <summary>
    /// Submit is enabled only at exactly three characters after filtering.
    /// </summary>
    private bool IsNameCorrect() {
        return namePromptInput.text.Length == NAME_PROMPT_TARGET_LENGTH;
    }

    public void OnClickSubmit() {
        // Hides first, so Globals records completion before subscribers get the name. The null
        // check lets submit work with no listeners.
        HideNamePrompt();

        if( onSubmitName != null )
            onSubmitName(namePromptInput.text);
    }

    // Rank Display
    private void ShowRank(int rank)
    {
        rankDisplayParent.SetActive(true);
        rankNumberText.text = LeaderboardEntryData.GetRankFormat(rank);
    }
}
