/*
 * Shows an update prompt over a separately spawned background, with a squash-and-stretch scale
 * animation, and sets global flags while it is open. GoToUpdatePage opens the platform's store
 * URL. Cancel clears most of the flags and plays the disappear animation, and when that animation
 * completes, killObject removes the background and this object.
 */
using UnityEngine;
using DG.Tweening;

public class UpdatePopup : MonoBehaviour
{
    public GameObject backgroundPrefab;
    public string appleURL;
    public string androidURL;

    private GameObject bck;

    private Sequence seq;

    public GameObject toggleButton;

    // Use this for initialization
    void Start()
    {
        // Cancel clears inGamePopupDisplayed, canPressCOG and the pause overlay flag.
        // popupBeingDisplayed is cleared only in killObject.
        CalendarPopUp.popupBeingDisplayed = true;
        doSequence(false);
        bck = (GameObject)Instantiate(backgroundPrefab);

        bck.transform.position = new Vector3(transform.position.x, transform.position.y, -3f);

        CalendarPopUp.inGamePopupDisplayed = true;
        Globals.canPressCOG = false;

        AndroidBackButton.instance.showingPauseOverlay = true;
    }
        
    public void GoToUpdatePage()
    {
        string url = "http://www.games.example";

        // The placeholder is always replaced, by appleURL on Apple devices and androidURL
        // elsewhere.
        url = Application.platform == RuntimePlatform.IPhonePlayer ? appleURL : androidURL;

        SoundManager.instance.playSound("menu_close", 0.8f, false, 1f);

        Application.OpenURL(url);
    }

    /// <summary>
    /// Stores the toggle state as skipGenericInfoPopup, 1 when the toggle is down and 0 when it is
    /// up. Nothing is stored if toggleButton is not set.
    /// </summary>
    public void toggleDontDisplay()
    {
        if (toggleButton != null)
        {
            if (toggleButton.GetComponent<LeapDay.Button>().ToggleDown)
            {
                PlayerPrefs.SetInt("skipGenericInfoPopup", 1);
            }
            else {
                PlayerPrefs.SetInt("skipGenericInfoPopup", 0);
            }
        }
    }

    public void Cancel()
    {
        AndroidBackButton.instance.showingPauseOverlay = false;

        CalendarPopUp.inGamePopupDisplayed = false;
        Globals.canPressCOG = true;

        UpdateChecker.instance.ShowingPopupOnStart = false;

        doSequenceDisappear(true, false);
        SoundManager.instance.playSound("menu_close", 0.8f, false, 1f);
        Time.timeScale = 1f;
     }

    /// <summary>
    /// Four scale steps of 0.1 s each, 0.4 s in total, overshoot and then settle at full size. The
    /// new sequence replaces seq.
    /// </summary>
    public void doSequence(bool kill)
    {
        float jump_t = 0.1f;

        seq = DOTween.Sequence();

        seq.Append(transform.DOScale(new Vector3(0.3f, 1.2f, 1f), jump_t));
        seq.Append(transform.DOScale(new Vector3(1.2f, 0.6f, 1f), jump_t));
        seq.Append(transform.DOScale(new Vector3(0.6f, 1.1f, 1f), jump_t));
        seq.Append(transform.DOScale(new Vector3(1f, 1f, 1f), jump_t));
        if (kill)
        {
            seq.OnComplete<Sequence>(() =>
            {
                killObject(false);
            });
        }
    }

    /// <summary>
    /// Three steps, 0.1 + 0.1 + 0.05 = 0.25 s in total, squash the popup down to 0.1 scale. When
    /// kill is set, completion calls killObject with the fade flag.
    /// </summary>
    public void doSequenceDisappear(bool kill, bool fade = false)
    {
        float jump_t = 0.1f;

        seq = DOTween.Sequence();

        seq.Append(transform.DOScale(new Vector3(1.2f, 0.5f, 1f), jump_t));
        seq.Append(transform.DOScale(new Vector3(0.1f, 1.3f, 1f), jump_t));
        seq.Append(transform.DOScale(new Vector3(0.1f, 0.1f, 1f), 0.5f*jump_t));
        if (kill)
        {
            seq.OnComplete<Sequence>(() =>
            {
                killObject(fade);
            });
        }
    }

    /// <summary>
    /// With fade set, starts the calendar fader with startLevel as its callback. bck must still be
    /// set here, because it is used before it is cleared.
    /// </summary>
    public void killObject(bool fade)
    {
        if (fade)
        {
            CalendarController.fader.setFadeIn(new Fade.fadeoutCallback(CalendarController.instance.startLevel), true);
        }
        CalendarPopUp.popupBeingDisplayed = false;
        bck.GetComponent<CalendarBackground>().makeDisappear();
        bck = null;
        Destroy(this.gameObject);
    }
}
