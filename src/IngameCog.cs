/*
 * Opens the calendar from the in-game cog. A press is allowed only while Globals.canPressCOG is
 * set and no intermission screen is open. It then pauses the game, raises onPressPauseEvent, fades
 * sounds and music, blocks player input and plays a tile fade whose callback, startCalendar,
 * spawns the calendar prefab. Start makes tweens ignore time scale, so the fade and delayed calls
 * still run while timeScale is 0.
 */
using UnityEngine;
using DG.Tweening;

public class IngameCog : MonoBehaviour
{
    public TweenAnimatedElement fadeoutObject;
    public Vector3 calendarPosition = new Vector3 (1112, 0, 0);
    public Vector3 calendarControllerPosition = new Vector3 (1000f, 9f, 0);
    public static IngameCog instance;

    public delegate void OnPressPause();

    public static event OnPressPause onPressPauseEvent;

    // Use this for initialization
    void Start ()
    {
        instance = this;
        DOTween.defaultTimeScaleIndependent = true;
    }

    public void OnMouseDown()
    {
        if (CanBePress())
        {
            if (onPressPauseEvent != null)
            {
                onPressPauseEvent();
            }

			// In debug builds with the DAS preference at 1, this writes today's bankedday string
			// and sets four flags before saving.
			if( UnityEngine.Debug.isDebugBuild )
			{
				if( PlayerPrefs.GetInt("DAS") == 1 )
				{
					PlayerPrefs.SetString("bankedday", Globals.getCurrentTime().ToString("yyMMdd") );
					PlayerPrefs.SetInt("bb",1);
					PlayerPrefs.SetInt("sb",1);
					PlayerPrefs.SetInt("gb",1);
					PlayerPrefs.SetInt("fb",1);
					PlayerPrefs.Save();
				}
			}


            HapticFeedback.Instance.PressButton();

            // Cleared first, so CanBePress rejects later clicks until something sets it again.
            Globals.canPressCOG = false;
            Time.timeScale = 0;
            fadeoutObject.generateTiles(0);
            fadeoutObject.progress = 0;
            SoundManager.instance.playSound("menu_open", 0.8f, false, 1f);
            SoundManager.instance.tweenMusicVolume(0.2f, 1);
            DOVirtual.DelayedCall(.6f, ()=>
            {
                SoundManager.instance.fadeOutAllSounds();
            }, true);
            NewyearFireworks.instance.ready = false;
            Globals.ResetTestPowerUp();
            fadeoutObject.callback = startCalendar;
            fadeoutObject.Play(true, false);
            Player.instance.AllowInput = false;
            AndroidBackButton.instance.showingCalendar = true;
			PlayerPrefsUtil.LoadSave();
        }
    }

    private bool CanBePress()
    {
        if (GameServices.isIntermisisonScreenOpen)
        {
            return false;
        }

        return Globals.canPressCOG;
    }

    public void startCalendar()
    {
        // Tiles are removed half a second later on unscaled time, after the calendar has been
        // spawned beneath them.
        DOVirtual.DelayedCall (.5f, fadeoutObject.removeTiles, true);
        GameObject calendar = GameObject.Instantiate(Level.instance.calendarMainPrefab, calendarPosition, Quaternion.identity) as GameObject;
        Time.timeScale = 0;
    }
}
