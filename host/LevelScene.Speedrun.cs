// The Level scene's speedrun part: SpeedrunMode, the SpeedrunCanvas overlay (timer, progression bar,
// name prompt, rank), SpeedrunWatch and SpeedrunTime (UI in screen pixels), and the calendar's
// speedrun restart button (RestartButtonSpeedrun); the local leaderboard's screen log.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// How a player gets there: the title screen calls Speedrun.Enable() on every start, so each level
/// runs in speedrun mode (the debug panel's "speedrun unlocked" switch can lock it again). A day
/// with no saved checkpoint runs NORMAL: the clock shows 00:00:00 and runs from the first jump; a
/// day resumed at a checkpoint goes on from the time saved there (RESTORE), or, with none saved,
/// shows a clock that never runs (CANCEL). The trophy stops it and stores the day's record
/// ("yyMMddtime") when it is the first or a faster one. The name prompt, the rank and the first
/// place need the custom leaderboard: SpeedrunLeaderboard.IsEnabled(), the remote value (off by
/// default) or the debug panel's custom leaderboard switch (page 2). Screen places (pixels, origin
/// lower left): the name field at (540,1100), its OK button at (540,900); in the open calendar, the
/// speedrun restart at (120,150).
/// </summary>
public static partial class LevelScene
{
    public static readonly Vector2 NameFieldAt = new Vector2(540f, 1100f);
    public static readonly Vector2 NameSubmitAt = new Vector2(540f, 900f);
    public static readonly Vector2 SpeedrunRestartAt = new Vector2(120f, 150f);
    /// <summary>The local leaderboard's way back (LeaderboardManager.Hide), at the top of the board.</summary>
    public static readonly Vector2 LeaderboardBackAt = new Vector2(540f, 1800f);

    static partial void SpeedrunObjects(Level level)
    {
        new GameObject("SpeedrunMode").AddComponent<SpeedrunMode>();

        GameObject root = Engine.CreateUIObject("SpeedrunCanvas", null, 540f, 960f, 1080f, 1920f);
        SpeedrunCanvas canvas = root.AddComponent<SpeedrunCanvas>();
        GameObject main = Engine.CreateUIObject("Main", root.transform, 540f, 1760f, 1080f, 320f);
        canvas.mainParentCanvas = main;

        // timer
        GameObject timer = Engine.CreateUIObject("Timer", main.transform, 540f, 1830f, 320f, 90f);
        canvas.parentTimer = (RectTransform)timer.transform;
        canvas.timerBG = timer.AddComponent<Image>();
        canvas.timerBG.sprite = Engine.BlankSprite("speedrun_timer_bg");
        canvas.timerText = UIText("TimerText", timer.transform, 540f, 1830f, 300f, 80f, "00:00:00");
        canvas.timerFormat = Speedrun.TimeFormat.INCLUDE_FRACTION;
        canvas.pausePunch = new DotweenHelper.PunchValues();
        canvas.pauseAlphaValue = 0.5f;
        canvas.pauseScale = 1f;
        canvas.pauseDuration = 0.25f;
        canvas.playPunch = new DotweenHelper.PunchValues();
        canvas.playAlphaValue = 1f;
        canvas.playScale = 1f;
        canvas.playDuration = 0.25f;
        canvas.initialTimerColor = Color.white;
        canvas.targetTimerColor = new Color(1f, 1f, 1f, 0f);
        canvas.fadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        canvas.rollbackEffect.totalDuration = 1f;
        canvas.rollbackEffect.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        // progression bar: 800 px wide, one marker per checkpoint and one for the top, evenly placed
        GameObject bar = Engine.CreateUIObject("ProgressionBar", main.transform, 540f, 1720f, 800f, 20f);
        canvas.startProgression = Marker("Start", bar.transform, -400f);
        canvas.endProgression = Marker("End", bar.transform, 400f);
        canvas.startPointProgression = canvas.startProgression;
        canvas.endPointProgression = canvas.endProgression;
        canvas.playerProgression = Marker("Player", bar.transform, -400f);
        canvas.saveProgression = Marker("Save", bar.transform, -400f);
        canvas.saveProgression.gameObject.SetActive(false);
        canvas.allPointsProgression = new List<RectTransform>();
        for (int i = 0; i <= Globals.CHECKPOINTS_NUMBER; i++)
        {
            canvas.allPointsProgression.Add(Marker("Point" + i, bar.transform, -400f + 800f * i / Globals.CHECKPOINTS_NUMBER));
        }

        // name prompt: typed text goes into the field, the button submits a name of three letters
        GameObject prompt = Engine.CreateUIObject("NamePrompt", root.transform, 540f, 1000f, 800f, 500f);
        canvas.namePromptParent = prompt;
        UIText("NamePromptTitle", prompt.transform, 540f, 1220f, 700f, 80f, "NEW TIME! ENTER YOUR NAME");
        canvas.namePromptInput = Engine.CreateUIObject("NameInput", prompt.transform, NameFieldAt.x, NameFieldAt.y, 600f, 120f).AddComponent<InputField>();
        canvas.namePromptInput.onValueChanged.AddListener(canvas.OnValueChangedNamePrompt);
        canvas.namePromptButton = Engine.CreateUIObject("NameSubmit", prompt.transform, NameSubmitAt.x, NameSubmitAt.y, 400f, 140f).AddComponent<Button>();
        canvas.namePromptButton.interactable = false;
        canvas.namePromptButton.onClick.AddListener(canvas.OnClickSubmit);
        UIText("NameSubmitText", canvas.namePromptButton.transform, NameSubmitAt.x, NameSubmitAt.y, 380f, 120f, "OK");
        prompt.SetActive(false);

        // rank
        GameObject rank = Engine.CreateUIObject("RankDisplay", root.transform, 540f, 1500f, 400f, 160f);
        canvas.rankDisplayParent = rank;
        canvas.rankNumberText = UIText("RankNumber", rank.transform, 540f, 1500f, 380f, 140f, "");
        rank.SetActive(false);

        // the stopwatch with its new-record badge and the first place's name
        GameObject watchGo = Engine.CreateUIObject("SpeedrunWatch", main.transform, 540f, 1620f, 400f, 120f);
        SpeedrunWatch watch = watchGo.AddComponent<SpeedrunWatch>();
        watch.timerText = UIText("WatchText", watchGo.transform, 540f, 1620f, 380f, 80f, "00:00:00");
        watch.newRecordParent = (RectTransform)Engine.CreateUIObject("NewRecord", watchGo.transform, 540f, 1560f, 300f, 60f).transform;
        watch.newRecordMain = (RectTransform)Engine.CreateUIObject("NewRecordMain", watch.newRecordParent, 540f, 1560f, 300f, 60f).transform;
        UIText("NewRecordText", watch.newRecordMain, 540f, 1560f, 300f, 60f, "NEW RECORD!");
        watch.appearAnimationTime = 0.4f;
        watch.tweenScaleUnit = 1.15f;
        watch.tweenScaleDuration = 0.5f;
        watch.firstNameText = UIText("WatchFirstName", watchGo.transform, 540f, 1670f, 380f, 40f, "");
        watch.firstNameText.enabled = false;

        // the day's record and first place (SpeedrunTime.Init(date) fills them)
        GameObject timeGo = Engine.CreateUIObject("SpeedrunTime", main.transform, 200f, 1830f, 300f, 120f);
        SpeedrunTime time = timeGo.AddComponent<SpeedrunTime>();
        time.recordText = UIText("RecordText", timeGo.transform, 200f, 1850f, 280f, 50f, "--:--:---");
        time.recordText.enabled = false;
        time.parentFirstPosition = Engine.CreateUIObject("FirstPosition", timeGo.transform, 200f, 1800f, 280f, 50f);
        time.nameFirstText = UIText("FirstName", time.parentFirstPosition.transform, 150f, 1800f, 120f, 50f, "");
        time.timeFirstText = UIText("FirstTime", time.parentFirstPosition.transform, 260f, 1800f, 160f, 50f, "");
        time.parentFirstPosition.SetActive(false);

        // the calendar's speedrun restart (it needs the open calendar's controller): a sprite button on
        // the calendar's camera beside "back to level", shown only in speedrun mode
        CalendarController controller = CalendarPrefab != null ? CalendarPrefab.GetComponentInChildren<CalendarController>(true) : null;
        if (controller != null && controller.cam != null)
        {
            GameObject restartGo = new GameObject("RestartButtonSpeedrun");
            restartGo.transform.SetParent(controller.cam.transform, false);
            restartGo.transform.localPosition = new Vector3((SpeedrunRestartAt.x - 540f) / CalendarUnit, (SpeedrunRestartAt.y - 960f) / CalendarUnit, 10f);
            restartGo.layer = LayerMask.NameToLayer("UI");
            restartGo.AddComponent<BoxCollider2D>().size = new Vector2(30f, 30f);
            SpriteRenderer sr = restartGo.AddComponent<SpriteRenderer>();
            RestartButtonSpeedrun restart = restartGo.AddComponent<RestartButtonSpeedrun>();
            LeapDay.Button button = restartGo.AddComponent<LeapDay.Button>();
            button.normalIcon = Engine.BlankSprite("speedrun_restart", 30f, 30f);
            button.pressedIcon = Engine.BlankSprite("speedrun_restart_down", 30f, 30f);
            sr.sprite = button.normalIcon;
            button.showOnlyWhenSpeedrunEnabled = true;
            button.myevent = new UnityEvent();
            button.myevent.AddListener(restart.Restart);
        }

        SpeedrunScreenLog log = root.AddComponent<SpeedrunScreenLog>();
        log.canvas = canvas;
        log.watch = watch;
    }

    static Text UIText(string name, Transform parent, float x, float y, float w, float h, string text)
    {
        Text t = Engine.CreateUIObject(name, parent, x, y, w, h).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A marker on the bar, placed by its local x (the bar's centre is 0).</summary>
    static RectTransform Marker(string name, Transform bar, float localX)
    {
        RectTransform rt = (RectTransform)Engine.CreateUIObject(name, bar, 0f, 0f, 16f, 20f).transform;
        rt.localPosition = new Vector3(localX, 0f, 0f);
        rt.gameObject.AddComponent<Image>().sprite = Engine.BlankSprite("speedrun_" + name);
        return rt;
    }
}

/// <summary>
/// The host's stand-in for the screen (nothing is drawn): prints when the speedrun timer shows,
/// runs and stands still, when the new-record badge, the name prompt (with what the field holds) and the
/// rank appear, so a run shows what a player would see.
/// </summary>
public class SpeedrunScreenLog : MonoBehaviour
{
    public SpeedrunCanvas canvas;
    public SpeedrunWatch watch;
    bool shown, running, record, prompt, rank;
    string lastTime, field;
    int still;

    void LateUpdate()
    {
        if (canvas.mainParentCanvas.activeSelf != shown)
        {
            shown = !shown;
            Console.WriteLine("[screen] speedrun timer " + (shown ? "shown: " + canvas.timerText.text : "hidden"));
        }
        string time = canvas.timerText.text;
        if (lastTime != null && time != lastTime)
        {
            if (!running) Console.WriteLine("[screen] speedrun timer running from " + lastTime);
            running = true;
            still = 0;
        }
        else if (running && ++still == 30)
        {
            running = false;
            Console.WriteLine("[screen] speedrun timer stands at " + time);
        }
        lastTime = time;
        if (!record && watch.newRecordParent.localScale.y > 0f)
        {
            record = true;
            Console.WriteLine("[screen] speedrun NEW RECORD");
        }
        if (canvas.namePromptParent.activeSelf != prompt)
        {
            prompt = !prompt;
            Console.WriteLine("[screen] speedrun name prompt " + (prompt ? "shown: type a name of three letters, then tap OK at " + LevelScene.NameSubmitAt.x + "," + LevelScene.NameSubmitAt.y : "closed"));
        }
        if (prompt && canvas.namePromptInput.text != field)
        {
            field = canvas.namePromptInput.text;
            Console.WriteLine("[screen] speedrun name field: \"" + field + "\", OK " + (canvas.namePromptButton.interactable ? "enabled" : "disabled"));
        }
        if (canvas.rankDisplayParent.activeSelf != rank)
        {
            rank = !rank;
            if (rank) Console.WriteLine("[screen] speedrun rank " + canvas.rankNumberText.text);
        }
    }
}

/// <summary>
/// The host's stand-in for the screen (nothing is drawn): prints the local leaderboard's rows (rank,
/// name, time, as each row shows them) when it is shown, and when it closes.
/// </summary>
public class LeaderboardScreenLog : MonoBehaviour
{
    bool shown;

    void LateUpdate()
    {
        LeaderboardManager board = GetComponent<LeaderboardManager>();
        if (board.mainParent.activeSelf == shown) return;
        shown = !shown;
        if (!shown)
        {
            Console.WriteLine("[screen] leaderboard closed");
            return;
        }
        string rows = "";
        foreach (LeaderboardEntry row in board.verticalGroup.GetComponentsInChildren<LeaderboardEntry>())
        {
            rows += (rows.Length > 0 ? ", " : "") + row.textRank.text.TrimStart('#') + " " + row.textName.text + " " + row.textTime.text;
        }
        Console.WriteLine("[screen] leaderboard: " + rows + "; back at " + LevelScene.LeaderboardBackAt.x + "," + LevelScene.LeaderboardBackAt.y);
    }
}
