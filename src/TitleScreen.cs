/*
 * Drives the title screen. Start builds five check pop-ups, starts the music and services, and
 * chains an internet check into CheckPopUps, which shows at most one pop-up. Taps are ignored
 * until the intro clip stops playing. After that, a tap outside the top strip of the screen runs
 * the tile transition, fades the music and loads the level scene after 2 s. Taps are blocked while
 * any pop-up is active or cross promotion is displayed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using GAF.Core;
using GAFInternal.Core;

public class TitleScreen : MonoBehaviour
{
  private GAFMovieClip clip;
  private bool ready;
  public GameObject loop;
  public TweenAnimatedElement transition;
  public GameObject loadingAnim;

  [Header("Pop Ups")]
  public GameObject internetCheckPopUp;
  public GameObject dateCheckPopUp;
  public GameObject versionCheckPopUp;
  public GameObject gdprAndroidCheckPopUp;
	public GameObject gdprIOSCheckPopUp;
	public GameObject osVersionCheckPopUp;

  private CalendarPopUpCheck popUpInternet;
  private CalendarPopUpCheck popUpDate;
  private CalendarPopUpCheck popUpVersion;
	private CalendarPopUpCheckGDPR popUpGDPR;
	private CalendarPopUpCheckOS popUpCheckOS;

	private const string STORAGE_PERMISSION = "android.permission.WRITE_EXTERNAL_STORAGE";

  //=============================
  private void Start()
  {
    CreatePopUps ();
  
    // The music starts at volume 0 and tweens up to 1 over 3 s.
    SoundManager.instance.playMusic("intro",0f,0);

    SoundManager.instance.tweenMusicVolume(1f,3f);

    Speedrun.Enable();
    // The auto_checkpoint key marks PremiumCheckpoint as already set up. On a first run, it is
    // activated only if ads were removed.
    bool initialized = PlayerPrefs.HasKey("auto_checkpoint");
    if (initialized)
    {
      PremiumCheckpoint.Init();
    }
    else
    {
      if (AdsManager.instance.AreAdsRemoved())
      {
        PremiumCheckpoint.Activate();
      }
    }

    // Vibration set up
    HapticFeedback.Init();

    Vector3 c = Camera.main.transform.position;

    // The loading animation sits at the camera centre. The title is placed at the bottom edge of
    // the orthographic view, and the loop follows it.
    loadingAnim.transform.position = new Vector3(c.x,c.y);

    transform.position = new Vector3(c.x,c.y - Camera.main.orthographicSize);
    loop.transform.position = transform.position;

    Globals.UpdateDate();
    Globals.playTrophyAchievedAnim = 0;

    clip = GetComponent<GAFMovieClip>();
    // The clip's stop event sets ready and shows the loop. OnDestroy removes this handler so it
    // cannot fire on a destroyed screen.
    clip.on_stop_play += this.Callback;

    // false means this delay follows Time.timeScale, unlike the loading-animation delay in Update.
    DOVirtual.DelayedCall(0.2f, () => {
      SoundManager.instance.playSound("title_impact",0.8f);
    }, false);
    
    initServices();
  }
  
  void OnDestroy(){
    clip.on_stop_play -= this.Callback;
  }

  //====================
  void Callback(IGAFMovieClip _Clip){
    ready = true;
    loop.SetActive(true);
  }

  //===============================
  void Update () {
    bool mDown = Input.GetMouseButton(0);
    Vector3 mp = Input.mousePosition;
    // Taps in the top 15% of the screen are ignored. ready is cleared at once, so holding the
    // button starts the transition only once.
    if(mDown && mp.y < Screen.height * 0.85f && ready && !IsAnyPopupActive() && !CrossPromotion.instance.crossPromotionCurrentlyDisplayed)
    {
      ready = false;
      transition.Play(true, true);
      DOVirtual.DelayedCall(0.5f,()=>{
        loadingAnim.SetActive(true);
      },true);
      // Delay fades the music, waits 2 s of scaled time, then loads the level scene.
      StartCoroutine(Delay());
      SoundManager.instance.playSound("menu_click",0.8f);
    }
  }


  //===============================
  private IEnumerator Delay() {
    
    SoundManager.instance.fadeOutMusic();
    yield return new WaitForSeconds(2.0f);
    Level.LoadLevelScene();
  }

  //===============================
  public void initServices(){
    // The static flag makes service setup run once while it stays set, even if this scene loads
    // again.
    if(!Globals.dontInitialize){
      Globals.dontInitialize = true;
      if (GameCenterSingleton.Instance != null){
      }

      GoogleSignoutListener.init();
      if (GoogleSignoutListener.autoSignIn){
        GoogleSignoutListener.signIn();
      }

      GameServices.InitializeAds();
    }
  }

	//===============================
	private bool IsAnyPopupActive()
	{
		return IsInternetPopupActive() || IsDatePopupActive() || IsVersionPopupActive() || IsGDPRPopupActive() || IsOSVersionPopupActive() ;
	}

  //===============================
	private bool IsInternetPopupActive()
	{
		// A missing prefab or missing component counts as not active.
		if( internetCheckPopUp == null || popUpInternet == null )
		{
			return false;
		}
		return popUpInternet.IsActive();
	}

  //===============================
	private bool IsDatePopupActive()
	{
		if( dateCheckPopUp == null || popUpDate == null )
		{
			return false;
		}
		return popUpDate.IsActive();
	}

  //===============================
	private bool IsVersionPopupActive()
	{
		if( versionCheckPopUp == null || popUpVersion == null )
		{
			return false;
		}
		return popUpVersion.IsActive();
	}

  //===============================
	private bool IsGDPRPopupActive()
	{
		if( GetGDPRCheckPopUp() == null || popUpGDPR == null )
		{
			return false;
		}
		return popUpGDPR.IsActive();
	}

  //===============================
	private bool IsOSVersionPopupActive()
	{
		if( osVersionCheckPopUp == null || popUpCheckOS == null )
		{
			return false;
		}
		return popUpCheckOS.IsActive();
	}

  //===============================
  private void CreatePopUps()
	{
		GameObject popUpOne = UnityEngine.Object.Instantiate(internetCheckPopUp) as GameObject;
    popUpInternet = popUpOne.GetComponent<CalendarPopUpCheck>();

		GameObject popUpTwo = UnityEngine.Object.Instantiate(dateCheckPopUp) as GameObject;
    popUpDate = popUpTwo.GetComponent<CalendarPopUpCheck>();

		GameObject popUpThree = UnityEngine.Object.Instantiate(versionCheckPopUp) as GameObject;
    popUpVersion = popUpThree.GetComponent<CalendarPopUpCheckVersion>();

		// GDPR
		GameObject prefab = GetGDPRCheckPopUp();

		GameObject popUpFour = UnityEngine.Object.Instantiate(prefab) as GameObject;
		popUpGDPR = popUpFour.GetComponent<CalendarPopUpCheckGDPR>();
		// After GDPR consent, the OK callback goes on to request storage permission.
		popUpGDPR.SetOkButtonCallback(CheckPermissions);

		// OS Check
		GameObject popUpFive = UnityEngine.Object.Instantiate(osVersionCheckPopUp) as GameObject;
		popUpCheckOS = popUpFive.GetComponent<CalendarPopUpCheckOS>();

		// Start check
		StartCoroutine(GameServices.CheckInternetConnection(CheckPopUps));
	}

  //===============================
	private GameObject GetGDPRCheckPopUp()
	{
		// Returns the Android prefab on every platform.
		return gdprAndroidCheckPopUp;
	}

  //===============================
	private void CheckPopUps()
	{
		// Runs when the initial connection check finishes. It logs the current internet and date
		// states before choosing a pop-up.
		GameServices.TrackEventInitialChecks( InternetConnection.currentState.ToString(), DateCheck.currentState.ToString() );
		UnityAnalyticsWrapper.TrackBootEvent();

		// GDPR first
		if (!popUpGDPR.IsConditionMeet ()) 
		{
			// Returning here keeps the other pop-ups from appearing while consent is missing.
			popUpGDPR.Show ();
			return;
		}

		// Internet
		if (!popUpInternet.IsConditionMeet ()) {
			// Only the first failing check in this chain is shown.
			popUpInternet.Show ();
		} else if (!popUpDate.IsConditionMeet ()) {
			popUpDate.Show ();
		} else if (!popUpCheckOS.IsConditionMeet ()) {
			popUpCheckOS.Show ();
		} else if (!popUpVersion.IsConditionMeet ()) {
			popUpVersion.Show ();
		}
	}
  /// <summary>
  /// Runs as the GDPR pop-up's OK callback, after consent is recorded.
  /// </summary>
  private void CheckPermissions() {
		// Write
		AndroidRuntimePermissions.Permission pWrite =  AndroidRuntimePermissions.RequestPermission(STORAGE_PERMISSION);
		if( pWrite != AndroidRuntimePermissions.Permission.Granted )
		{
			AndroidRuntimePermissions.RequestPermission(STORAGE_PERMISSION);
		}
  }
}
