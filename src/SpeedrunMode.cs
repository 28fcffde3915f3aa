/*
 * Runs a per-level speedrun timer as four small state machines driven by game events. The speedrun
 * state (disabled, normal, restore, cancel) is chosen once in Start. That choice gates the race,
 * timer and show states: race and timer changes are accepted only in NORMAL or RESTORE, and show
 * changes also in CANCEL. While the timer is in PLAY, Update adds frame time and publishes it. The
 * elapsed time is saved per level day at checkpoints and deaths, and on finish it is compared with
 * the stored record and may be submitted to the leaderboard.
 */
using System;
using UnityEngine;

public class SpeedrunMode : MonoBehaviour
{
  /// <summary>
  /// These are the signatures of the static events declared below. Each state event is raised only
  /// when its state really changes.
  /// </summary>
  public delegate void OnChangeRaceState(RaceState newRaceState);

  public delegate void OnChangeShowState(ShowState newShowState);

  public delegate void OnChangeTimer(float newTime);

  public delegate void OnChangeTimerState(TimerState newTimerState);

  public delegate void OnNewRecord();

  public delegate void OnRetrieveRank(int rank);

  public enum RaceState
  {
    NONE,
    RUNNING,
    FINISH
  }

  public delegate void Rollback(float currentTime, float targetTime);

  public enum ShowState
  {
    NONE,
    VISIBLE,
    INVISIBLE
  }

  public enum SpeedrunState
  {
    DISABLED,
    NORMAL,
    RESTORE,
    CANCEL
  }

  /// <summary>
  /// The events are static, so listeners subscribe on the class without holding an instance. Every
  /// raise is guarded against having no subscribers.
  /// </summary>
  public static event OnChangeTimer onChangeTimerEvent;
  public static event OnChangeRaceState onChangeRaceState;
  public static event OnChangeTimerState onChangeTimerState;
  public static event OnChangeShowState onChangeShowState;
  public static event OnNewRecord onNewRecordEvent;
  public static event Rollback rollbackEvent;
  public static event OnRetrieveRank onRetrieveRank;

  public enum TimerState
  {
    NONE,
    PAUSE,
    PLAY
  }

  /// <summary>
  /// Elapsed seconds for the current level. It only changes through ChangeTimer.
  /// </summary>
  private float currentTime;
  /// <summary>
  /// All four state fields start at their enum's first value, DISABLED or NONE. When speedrun is
  /// off they stay there, and a request to enter those same values is rejected as unchanged.
  /// </summary>
  private SpeedrunState currentSpeedrunState;
  private RaceState currentRaceState;
  private TimerState currentTimerState;
  private ShowState currentShowState;

  private const bool DEBUG_TIMER_ACTIVE = false;

  /// <summary>
  /// The level day is the key for every saved time and record. Its string form is the leaderboard
  /// key.
  /// </summary>
  private DateTime levelDay;
  private string levelDayString;

  private Speedrun.DebugMode currentDebugMode;

  /// <summary>
  /// OnEnable runs before Start, so these handlers are attached before the speedrun state is
  /// chosen. The debug mode is captured here so OnDisable removes exactly the same death and
  /// respawn handlers.
  /// </summary>
  private void OnEnable()
  {
    Player.onFirstJumpEvent += Play;
    GameCamera.onEnterCenterScreenEvent += Play;
    GameCamera.onEnterLeftScreenEvent += Pause;
    IngameCog.onPressPauseEvent += PauseAndHide;
    ShareScreenButton.onPressSelfieEvent += PauseAndHide;
    GameServices.onIntermissionStartEvent += PauseAndHide;
    CalendarController.onReturnLevelEvent += PlayAndShow;
    ShareScreenButton.onCancelShareEvent += PlayAndShow;
    AdTransitionDisplay.onIntermissionSlideOutEvent += PlayAndShow;
    Trophy.onReachTopEvent += Stop;
    Level.onSaveCheckpointEvent += SaveCurrentTime;
    currentDebugMode = Speedrun.GetDebugMode();
    switch (currentDebugMode)
    {
      case Speedrun.DebugMode.NORMAL:
        // Multicast handlers run in subscription order, so the death time is saved before the
        // rollback check runs.
        Player.onDeathEvent += SaveRestoreCurrentTime;
        Player.onDeathEvent += CheckRestoreDeath;
        Player.onRespawnEvent += CheckRestoreRespawn;
        break;
      case Speedrun.DebugMode.RESTORE:
        // In this mode every death pauses and announces a rollback, and every respawn restores the
        // saved time and then resumes.
        Player.onDeathEvent += Pause;
        Player.onDeathEvent += RollbackTime;
        Player.onRespawnEvent += RestoreTime;
        Player.onRespawnEvent += Play;
        break;
    }

    // Leaderboard
    SpeedrunCanvas.onSubmitName += SubmitName;
  }

  /// <summary>
  /// Uses the stored debug mode rather than querying it again, so the removed set matches what
  /// OnEnable added.
  /// </summary>
  private void OnDisable()
  {
    Player.onFirstJumpEvent -= Play;
    GameCamera.onEnterCenterScreenEvent -= Play;
    GameCamera.onEnterLeftScreenEvent -= Pause;
    IngameCog.onPressPauseEvent -= PauseAndHide;
    ShareScreenButton.onPressSelfieEvent -= PauseAndHide;
    GameServices.onIntermissionStartEvent -= PauseAndHide;
    CalendarController.onReturnLevelEvent -= PlayAndShow;
    ShareScreenButton.onCancelShareEvent -= PlayAndShow;
    AdTransitionDisplay.onIntermissionSlideOutEvent -= PlayAndShow;
    Trophy.onReachTopEvent -= Stop;
    Level.onSaveCheckpointEvent -= SaveCurrentTime;
    switch (currentDebugMode)
    {
      case Speedrun.DebugMode.NORMAL:
        Player.onDeathEvent -= SaveRestoreCurrentTime;
        Player.onDeathEvent -= CheckRestoreDeath;
        Player.onRespawnEvent -= CheckRestoreRespawn;
        break;
      case Speedrun.DebugMode.RESTORE:
        Player.onDeathEvent -= Pause;
        Player.onDeathEvent -= RollbackTime;
        Player.onRespawnEvent -= RestoreTime;
        Player.onRespawnEvent -= Play;
        break;
    }

    // Leaderboard
    SpeedrunCanvas.onSubmitName -= SubmitName;
  }

  private void Start()
  {
    CheckSpeedrunMode();
  }

  private void Update()
  {
    ControlTimerUpdate();
  }

  #region SPEEDRUN STATE (Disabled, Normal, Restore, Cancel)
  /// <summary>
  /// A level with no active checkpoints starts fresh in NORMAL. Resuming from a checkpoint with a
  /// saved time gives RESTORE, and resuming without one gives CANCEL. When speedrun is disabled,
  /// every state keeps its default.
  /// </summary>
  private void CheckSpeedrunMode()
  {
    // LEVEL DAY
    SetLevelDay(Globals.lastPlayedDay);

    // CHECK SPEEDRUN DISABLED
    if (!Speedrun.IsEnabled())
    {
      return;
    }

    // CHECK CHECKPOINT
    if (Level.HaveNoCheckpointsActive())
    {
      // New level
      ChangeSpeedrunState(SpeedrunState.NORMAL);
    }
    else
    {
      // Continue the level
      if (Speedrun.HaveCurrentTime(levelDay))
      {
        ChangeSpeedrunState(SpeedrunState.RESTORE);
      }
      else
      {
        // CANCEL shows the watch but blocks race and timer changes, so the displayed time never
        // advances.
        ChangeSpeedrunState(SpeedrunState.CANCEL);
      }
    }
  }

  private void ChangeSpeedrunState(SpeedrunState newSpeedrunState)
  {
    // Re-entering the current state is rejected, so its start hook cannot run twice.
    if (currentSpeedrunState.Equals(newSpeedrunState))
    {
      DebugTimerLog("ERROR! New speedrun state: " + newSpeedrunState + " is equal to current state: " +
                    currentSpeedrunState);
      return;
    }

    currentSpeedrunState = newSpeedrunState;
    NewSpeedrunState(currentSpeedrunState);
  }

  private void NewSpeedrunState(SpeedrunState _newSpeedrunState)
  {
    DebugTimerLog("New Speedrun State: " + _newSpeedrunState);
    switch (_newSpeedrunState)
    {
      case SpeedrunState.DISABLED:
        SpeedrunDisabledStateStart();
        break;
      case SpeedrunState.NORMAL:
        SpeedrunNormalStateStart();
        break;
      case SpeedrunState.RESTORE:
        SpeedrunRestoreStateStart();
        break;
      case SpeedrunState.CANCEL:
        SpeedrunCancelStateStart();
        break;
    }
  }

  private void SpeedrunDisabledStateStart()
  {
    Deactivate();
  }

  private void SpeedrunNormalStateStart()
  {
    // No checkpoints while the last session
    // clean current time value
    if (Speedrun.HaveCurrentTime(levelDay))
    {
      // Removing the old value means a time from an earlier session can't be restored into this
      // fresh run.
      Speedrun.DeleteCurrentTime(levelDay);
    }

    // Continue timer normal
    Activate();
  }

  private void SpeedrunRestoreStateStart()
  {
    // Checkpoints while the last session
    // restore last time value
    ChangeTimer(Speedrun.GetCurrentTime(levelDay));

    Activate();
  }

  private void SpeedrunCancelStateStart()
  {
    ChangeShowState(ShowState.VISIBLE);
  }
  #endregion

  #region SPEEDRUN RACE STATE (Running, Finish)

  private bool CanChangeRaceState()
  {
    return IsSpeedrunTimerActive();
  }

  /// <summary>
  /// All the Change* methods share this pattern: a guard, rejection of an unchanged state, the old
  /// state's end hook, storing the new state, then the new state's event and start hook.
  /// </summary>
  private void ChangeRaceState(RaceState newRaceState)
  {
    if (!CanChangeRaceState())
    {
      DebugTimerLog("ERROR! SPEEDRUN MODE DISABLE, cant change race state from " + currentRaceState + " to " +
                    newRaceState + "; Returning...");
      return;
    }

    if (currentRaceState.Equals(newRaceState))
    {
      DebugTimerLog("ERROR! New race state: " + newRaceState + " is equal to current state: " + currentRaceState);
      return;
    }

    PreviousRaceState(currentRaceState);
    currentRaceState = newRaceState;
    NewRaceState(currentRaceState);
  }

  private void NewRaceState(RaceState _newRaceState)
  {
    DebugTimerLog("New Race State: " + _newRaceState);
    if (onChangeRaceState != null)
    {
      onChangeRaceState(_newRaceState);
    }

    switch (_newRaceState)
    {
      case RaceState.RUNNING:
        RaceRunningStateStart();
        break;
      case RaceState.FINISH:
        RaceFinishStateStart();
        break;
    }
  }

  private void RaceRunningStateStart()
  {
  }

  private void RaceFinishStateStart()
  {
    // The record check runs before the leaderboard submission, and both use the frozen final time.
    CheckLevelTime();
    CheckSubmitLeaderboard();
  }

  private void PreviousRaceState(RaceState _previousRaceState)
  {
    DebugTimerLog("Previous Race State: " + _previousRaceState);
    switch (_previousRaceState)
    {
      case RaceState.RUNNING:
        RaceRunningStateEnd();
        break;
      case RaceState.FINISH:
        RaceFinishStateEnd();
        break;
    }
  }

  private void RaceRunningStateEnd()
  {
  }

  private void RaceFinishStateEnd()
  {
  }
  #endregion

  #region SPEEDRUN TIMER STATE (Pause, Play)

  private bool CanChangeTimerState()
  {
    return IsSpeedrunTimerActive();
  }

  private void ChangeTimerState(TimerState newTimerState)
  {
    if (!CanChangeTimerState())
    {
      DebugTimerLog("ERROR! SPEEDRUN MODE DISABLE, cant change timer state from " + currentTimerState + " to " +
                    newTimerState + "; Returning...");
      return;
    }

    if (currentTimerState.Equals(newTimerState))
    {
      DebugTimerLog("ERROR! New timer state: " + newTimerState + " is equal to current state: " + currentTimerState);
      return;
    }

    PreviousTimerState(currentTimerState);
    currentTimerState = newTimerState;
    NewTimerState(currentTimerState);
  }

  private void ControlTimerUpdate()
  {
    switch (currentTimerState)
    {
      case TimerState.PAUSE:
        TimerPauseStateUpdate();
        break;
      case TimerState.PLAY:
        TimerPlayStateUpdate();
        break;
    }
  }

  private void TimerPauseStateUpdate()
  {
  }

  private void TimerPlayStateUpdate()
  {
    // Accumulation stops once the race is FINISH, even though the timer state stays PLAY. For
    // example, 12.5 plus a deltaTime of 0.016 gives 12.516.
    if (!IsRaceFinish())
    {
      ChangeTimer(currentTime + Time.deltaTime);
    }
  }

  private void NewTimerState(TimerState _newTimerState)
  {
    DebugTimerLog("New Timer State: " + _newTimerState);
    if (onChangeTimerState != null)
    {
      onChangeTimerState(_newTimerState);
    }

    switch (_newTimerState)
    {
      case TimerState.PAUSE:
        TimerPauseStateStart();
        break;
      case TimerState.PLAY:
        TimerPlayStateStart();
        break;
    }
  }

  private void TimerPauseStateStart()
  {
  }

  private void TimerPlayStateStart()
  {
  }

  private void PreviousTimerState(TimerState _previousTimerState)
  {
    DebugTimerLog("Previous Timer State: " + _previousTimerState);
    switch (_previousTimerState)
    {
      case TimerState.PAUSE:
        TimerPauseStateEnd();
        break;
      case TimerState.PLAY:
        TimerPlayStateEnd();
        break;
    }
  }

  private void TimerPauseStateEnd()
  {
  }

  private void TimerPlayStateEnd()
  {
  }
  #endregion

  #region SPEEDRUN SHOW STATE (None, Visible, Invisible)
  private bool CanChangeShowState()
  {
    // Unlike race and timer changes, show changes are also allowed in CANCEL so the frozen watch
    // can appear.
    return currentSpeedrunState.Equals(SpeedrunState.NORMAL) || currentSpeedrunState.Equals(SpeedrunState.RESTORE) ||
           currentSpeedrunState.Equals(SpeedrunState.CANCEL);
  }

  private void ChangeShowState(ShowState newShowState)
  {
    if (!CanChangeShowState())
    {
      DebugTimerLog("ERROR! SPEEDRUN MODE DISABLE, cant change show state from " + currentShowState + " to " +
                    newShowState + "; Returning...");
      return;
    }

    if (currentShowState.Equals(newShowState))
    {
      DebugTimerLog("ERROR! New show state: " + newShowState + " is equal to current state: " + currentShowState);
      return;
    }

    PreviousShowState(currentShowState);
    currentShowState = newShowState;
    NewShowState(currentShowState);
  }

  private void NewShowState(ShowState _newShowState)
  {
    DebugTimerLog("New Show State: " + _newShowState);
    if (onChangeShowState != null)
    {
      onChangeShowState(_newShowState);
    }

    switch (_newShowState)
    {
      case ShowState.VISIBLE:
        ShowVisibleStateStart();
        break;
      case ShowState.INVISIBLE:
        ShowInvisibleStateStart();
        break;
    }
  }

  private void ShowVisibleStateStart()
  {
  }

  private void ShowInvisibleStateStart()
  {
  }

  private void PreviousShowState(ShowState _previousShowState)
  {
    DebugTimerLog("Previous Show State: " + _previousShowState);
    switch (_previousShowState)
    {
      case ShowState.VISIBLE:
        ShowVisibleStateEnd();
        break;
      case ShowState.INVISIBLE:
        ShowInvisibleStateEnd();
        break;
    }
  }

  private void ShowVisibleStateEnd()
  {
  }

  private void ShowInvisibleStateEnd()
  {
  }
  #endregion

  private void Activate()
  {
    // The race starts RUNNING with the timer PAUSED. Play comes later, from the first jump or from
    // the camera reaching the centre screen.
    ChangeRaceState(RaceState.RUNNING);
    ChangeTimerState(TimerState.PAUSE);
    ChangeShowState(ShowState.VISIBLE);
  }

  private void Deactivate()
  {
    ChangeRaceState(RaceState.NONE);
    ChangeTimerState(TimerState.NONE);
    ChangeShowState(ShowState.INVISIBLE);
  }

  private void ChangeTimer(float newTime)
  {
    // Listeners receive the new value while currentTime still holds the previous one.
    if (onChangeTimerEvent != null)
    {
      onChangeTimerEvent(newTime);
    }

    currentTime = newTime;
  }

  private bool IsSpeedrunTimerActive()
  {
    return currentSpeedrunState.Equals(SpeedrunState.NORMAL) || currentSpeedrunState.Equals(SpeedrunState.RESTORE);
  }

  private bool IsRaceFinish()
  {
    return currentRaceState.Equals(RaceState.FINISH);
  }

  // Normal -> Just delete value if Have checkpoints
  // Restore -> After death and respawn Restore and save continue
  private void SaveRestoreCurrentTime()
  {
    // This is skipped in NORMAL debug mode when no checkpoints are active, because in that case a
    // death rolls back to the saved time instead.
    if (ShouldRestoreOnNormalMode())
    {
      return;
    }

    SaveCurrentTime();
  }

  /// <summary>
  /// This runs at each checkpoint save as well as on death. When the timer is inactive (CANCEL or
  /// DISABLED), any saved time is deleted instead, so it can't be restored later.
  /// </summary>
  private void SaveCurrentTime()
  {
    if (!IsSpeedrunTimerActive())
    {
      Speedrun.DeleteCurrentTime(levelDay);
      return;
    }

    Speedrun.SetCurrentTime(levelDay, currentTime);
  }

  private bool ShouldRestoreOnNormalMode()
  {
    // This is true only in NORMAL debug mode before any checkpoint is active.
    return currentDebugMode.Equals(Speedrun.DebugMode.NORMAL) && Level.HaveNoCheckpointsActive();
  }

  private void CheckRestoreDeath()
  {
    if (ShouldRestoreOnNormalMode())
    {
      Pause();
      RollbackTime();
    }
  }

  private void CheckRestoreRespawn()
  {
    if (ShouldRestoreOnNormalMode())
    {
      RestoreTime();
      Play();
    }
  }

  /// <summary>
  /// It only announces the current time and the saved target. currentTime itself changes later,
  /// when RestoreTime runs on respawn.
  /// </summary>
  private void RollbackTime()
  {
    float _currentTime = Speedrun.GetCurrentTime(levelDay);

    if (rollbackEvent != null)
    {
      rollbackEvent(currentTime, _currentTime);
    }
  }

  private void RestoreTime()
  {
    ChangeTimer(Speedrun.GetCurrentTime(levelDay));
  }

  private bool CanResumeTimer()
  {
    // With no player instance, resuming is allowed. Otherwise the player must be inside the main
    // path.
    if (!Player.instance)
    {
      return true;
    }

    return Player.instance.IsPlayerInsideMainPath();
  }

  private void SetLevelDay(DateTime date)
  {
    levelDay = date;
    // Produces six digits, two each for year, month and day, used as the leaderboard key.
    levelDayString = levelDay.ToString("yyMMdd");
  }

  private void CheckLevelTime()
  {
    float newTime = currentTime;
    if (IsNewRecord(newTime))
    {
      if (onNewRecordEvent != null)
      {
        onNewRecordEvent();
      }

      StoreNewRecord(newTime);
    }
  }

  private void StoreNewRecord(float newTime)
  {
    Speedrun.SetRecord(levelDay, newTime);
    // Flushes the new record to disk immediately, rather than waiting for the normal save.
    PlayerPrefs.Save();
  }

  private bool IsNewRecord(float newTime)
  {
    // With no stored record, any finish counts. Otherwise only a strictly lower time counts: a
    // record of 45.2 beaten by 44.9 is new, while an equal 45.2 is not.
    if (!Speedrun.HaveRecord(levelDay))
    {
      return true;
    }

    float recordTime = Speedrun.GetRecord(levelDay);

    return newTime < recordTime;
  }

  // Leaderboard
  public const string DUMMY_ID = "123456789";

  private bool ShouldSubmitTime()
  {
    return SpeedrunLeaderboard.IsEnabled() && SpeedrunLeaderboard.IsDayEvent(levelDayString);
  }

  private void CheckSubmitLeaderboard()
  {
    if (!ShouldSubmitTime())
    {
      return;
    }

    // Convert.ToInt64 rounds the seconds to the nearest whole number, with ties going to even. So
    // 83.6 is submitted as 84 and the fraction is lost.
    SpeedrunLeaderboard.SubmitScore(levelDayString, Convert.ToInt64(currentTime));
  }

  public void SubmitName(string name)
  {
    // The local entry always uses the same fixed id, and the rank is read back by that id. Nothing
    // happens if the leaderboard manager is absent.
    LeaderboardEntryData myData = new LeaderboardEntryData(DUMMY_ID, name, currentTime);

    if (LeaderboardManager.instance)
    {
      LeaderboardManager.instance.AddEntry(myData);
      int rank = LeaderboardManager.instance.GetRank(DUMMY_ID);

      if (onRetrieveRank != null)
      {
        onRetrieveRank(rank);
      }
    }
  }

  #region API

  public void Play()
  {
    ChangeTimerState(TimerState.PLAY);
  }

  public void Pause()
  {
    ChangeTimerState(TimerState.PAUSE);
  }

  public void PauseAndHide()
  {
    ChangeTimerState(TimerState.PAUSE);
    ChangeShowState(ShowState.INVISIBLE);
  }

  public void PlayAndShow()
  {
    // The watch is always shown again, but the timer resumes only when CanResumeTimer allows it.
    if (CanResumeTimer())
    {
      ChangeTimerState(TimerState.PLAY);
    }

    ChangeShowState(ShowState.VISIBLE);
  }

  public void Stop()
  {
    // Only the race state changes. The timer stays in PLAY, but TimerPlayStateUpdate stops adding
    // time once the race is FINISH.
    ChangeRaceState(RaceState.FINISH);
  }
  #endregion

  private void DebugTimerLog(string str)
  {
  }
}
