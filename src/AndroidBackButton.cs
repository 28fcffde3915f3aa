/*
 * Keeps one persistent object that turns the Escape key, which Unity also raises for the Android
 * back button, into an action for the current scene. Update polls the key each frame and
 * dispatches on the active scene's name. Intro and TitleScreen ask to exit. Level closes the
 * topmost thing in the order calendar popup, calendar, share screen, then falls back to clicking
 * the in-game cog. Other scenes ignore the key. Outside code sets showingCalendar,
 * showingPauseOverlay and pauseOnFocus, which steer both the key handling and what happens on
 * resume.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AndroidBackButton : MonoBehaviour
{
    public static AndroidBackButton instance;

    [HideInInspector] public bool showingCalendar;
    public bool showingPauseOverlay;

    bool onBackButtonDown;

    public bool pauseOnFocus = true;

    void Awake()
    {
        // A second copy destroys itself so that only the first instance handles the key.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        onBackButtonDown = Input.GetKeyDown(KeyCode.Escape);
        if (onBackButtonDown)
            OnBackButtonPressDown();
    }

    void OnBackButtonPressDown()
    {
        Scene scene = SceneManager.GetActiveScene();
        switch (scene.name)
        {
            case "Intro":
                PressOnIntroScene();
                break;
            case "TitleScreen":
                PressOnTitleScreenScene();
                break;
            case "Level":
                PressLevelScene();
                break;
            default:
                break;
        }
    }

    void PressOnIntroScene()
    {
        GameServices.ShowExitConfirm();
    }

    void PressOnTitleScreenScene()
    {
        GameServices.ShowExitConfirm();
    }

    void PressLevelScene()
    {
        if (showingCalendar)
        {
            if (CalendarPopUp.popupBeingDisplayed)
            {
               
                // If the controller's current popup has no CalendarPopUp, the character selector's
                // Cancel is used instead.
                if (CalendarController.instance != null
                    && CalendarController.instance.currentPopup != null
                    && CalendarController.instance.currentPopup.GetComponent<CalendarPopUp>() != null)
                {
                    CalendarController.instance.currentPopup.GetComponent<CalendarPopUp>().pressedCANCEL();
                }
                else if (CharacterSelector.instance)
                {
                    CharacterSelector.instance.Cancel(); 
                }
            }
            else if (CalendarController.instance)
            {
                CalendarController.instance.goBackToLevel();
            }
        }
        else if (IngameUI.instance && IngameUI.instance.shareScreenButton && IngameUI.instance.shareScreenButton.IsOpen())
        {
            IngameUI.instance.shareScreenButton.CancelShare();
        }
        else if (IngameCog.instance != null)
        {
            IngameCog.instance.OnMouseDown();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Acts only on resume (pauseStatus false), and only in Level when neither the calendar nor
        // the pause overlay is showing and pauseOnFocus is on.
        if (!pauseStatus)
        {
            string sceneName = SceneManager.GetActiveScene().name;
            if (sceneName == "Level" && !showingCalendar && pauseOnFocus && !showingPauseOverlay)
            {
                IngameCog.instance.OnMouseDown();
            }
        }
    }

    public void Quit(string msg)
    {
        Application.Quit();
    }
}
