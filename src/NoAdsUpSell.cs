/*
 * Schedules and shows a persistent no-ads upsell. interstitialAdShown is called for each
 * interstitial. Once the day delay since the last showing has passed, it counts ads and raises
 * discountAvail near adCountLimit. displayPopUp shows the upsell, raises the delay from below 7
 * days to 7 and from then on to 30, and saves this state to preferences. The upsell slides two
 * buttons in from off-screen beside a sign and background and blocks player input until a button
 * hides it. Awake keeps a single instance parented to the main camera.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class NoAdsUpSell : MonoBehaviour
{
    /// <summary>
    /// Day of year (1 to 366) of the last showing, saved under naus_lastday.
    /// </summary>
    public static int lastShownDay = 0;

    public GameObject Sign, yesButton, noButton, bg;

    public int adCountLimit = 5;
    private int _dayDelay = 0;
    private bool _delayAchieved = false;

    private int _adCount = 0;
    private Vector3 _noBtnOffPos, _noBtnOnPos;
    private Vector3 _yesBtnOffPos, _yesBtnOnPos;
    public static NoAdsUpSell instance;

    public bool discountAvail = false;


    void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        gameObject.transform.SetParent(Camera.main.transform);
        Vector3 pos = Vector3.zero;
        pos.z = 1;
        this.transform.localPosition = pos;


        loadData();
        _adCount = 0;

        // Until the first showing raises the delay to 7 (a first run loads 0), each launch makes
        // today the reference day.
        if (_dayDelay < 7)
        {
            lastShownDay = System.DateTime.Now.DayOfYear;
        }

        float height = yesButton.GetComponent<RectTransform>().rect.height;
        float width = yesButton.GetComponent<RectTransform>().rect.width;
        // Buttons sit one button height above the bottom of the orthographic view, 0.8 widths
        // either side of centre, and their off positions are 2 widths further out. For example,
        // width 100 gives x of -80 and 80 on screen, -280 and 280 off.
        float cornerY = -Camera.main.orthographicSize;
        float btnY = cornerY + height;

        Vector3 noBtnOnPos = new Vector3(width * -0.8f, btnY, 2f);
        Vector3 yesBtnOnPos = new Vector3(width * 0.8f, btnY, 2f);

        _noBtnOffPos = _noBtnOnPos = noBtnOnPos;
        _yesBtnOffPos = _yesBtnOnPos = yesBtnOnPos;

        _noBtnOffPos.x -= width * 2f;
        _yesBtnOffPos.x += width * 2f;


        noButton.transform.SetParent(Camera.main.transform);
        yesButton.transform.SetParent(Camera.main.transform);
        noButton.transform.position = Vector3.zero;
        yesButton.transform.position = Vector3.zero;

        noButton.transform.localPosition = noBtnOnPos;
        yesButton.transform.localPosition = yesBtnOnPos;
        noButton.SetActive(false);
        yesButton.SetActive(false);
        Sign.SetActive(false);
        bg.SetActive(false);
        discountAvail = false;
    }

    public void testSign()
    {
    }

    void loadData()
    {
        lastShownDay = PlayerPrefs.GetInt("naus_lastday");
        _dayDelay = PlayerPrefs.GetInt("naus_delay");
        var today = System.DateTime.Now.DayOfYear;

        int achieved = PlayerPrefs.GetInt("naus_delay_achieved");
        _delayAchieved = achieved > 0 ? true : false;
    }

    void saveData()
    {
        PlayerPrefs.SetInt("naus_lastday", lastShownDay);
        int achieved = _delayAchieved ? 1 : 0;
        PlayerPrefs.SetInt("naus_delay_achieved", achieved);
        PlayerPrefs.SetInt("naus_delay", _dayDelay);
    }

    private bool delayElapsed()
    {
        var today = System.DateTime.Now.DayOfYear;
        // Handles the year wrap: with today day 5 and the last showing on day 360, today becomes
        // 370, so 10 days have passed.
        if (today < lastShownDay)
        {
            today += 365;
        }

        int delaying = today - lastShownDay;
        if (delaying >= _dayDelay)
        {
            return true;
        }

        return false;
    }

    public void interstitialAdShown()
    {
        if (AdsManager.instance.AreAdsRemoved()) return;

        if (!_delayAchieved)
        {
            if (delayElapsed())
            {
                _delayAchieved = true;
            }
            else
            {
                NoAdsReminder.instance.showReminder();
                return;
            }
        }

        _adCount++;
        // Triggers one ad before the limit: with adCountLimit 5, the 4th counted ad sets
        // discountAvail.
        if (_adCount >= adCountLimit - 1)
        {
            discountAvail = true;
        }

        NoAdsReminder.instance.showReminder();
    }

    public void displayPopUp()
    {
        _adCount = 0;
        if (_dayDelay < 7)
        {
            _dayDelay = 7;
        }
        else
        {
            _dayDelay = 30;
        }

        // Restarts the delay from today and clears both flags, so counting stops until the new
        // delay passes.
        lastShownDay = System.DateTime.Now.DayOfYear;
        showUpSell();
        _delayAchieved = false;
        discountAvail = false;
        saveData();
    }

    void showUpSell()
    {
        noButton.transform.localPosition = _noBtnOffPos;
        yesButton.transform.localPosition = _yesBtnOffPos;
        noButton.SetActive(true);
        yesButton.SetActive(true);

        // Buttons slide in over 0.6 s after a 2 s delay; hideUpSell slides them out at once and
        // does not deactivate them.
        noButton.transform.DOLocalMoveX(_noBtnOnPos.x, 0.6f).SetEase(Ease.OutBack, 1.5f, 0.2f).SetDelay(2f);
        yesButton.transform.DOLocalMoveX(_yesBtnOnPos.x, 0.6f).SetEase(Ease.OutBack, 1.5f, 0.2f).SetDelay(2f);
        Sign.GetComponent<NoAdsUpSellSign>().showUpSell();
        bg.SetActive(true);
        bg.GetComponent<NoAdsBg>().fadeIn();
        Player.instance.AllowInput = false;
    }

    public void hideUpSell()
    {
        noButton.transform.DOLocalMoveX(_noBtnOffPos.x, 0.6f).SetEase(Ease.InBack, 1.5f, 0.2f);
        yesButton.transform.DOLocalMoveX(_yesBtnOffPos.x, 0.6f).SetEase(Ease.InBack, 1.5f, 0.2f);
        Sign.GetComponent<NoAdsUpSellSign>().makeUnavail();
        bg.GetComponent<NoAdsBg>().fadeOut();
        Player.instance.AllowInput = true;
    }

    public void clickedNo()
    {
        // Taps are ignored until the sign reports avail.
        if (!Sign.GetComponent<NoAdsUpSellSign>().avail) return;

        hideUpSell();
    }

    public void clickedYes()
    {
        if (!Sign.GetComponent<NoAdsUpSellSign>().avail) return;

        GameServices.OnDiscountUpsellPress();
        hideUpSell();
    }
}
