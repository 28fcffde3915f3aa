/*
 * Shows a full-screen sprite that slides over the camera view around an advert and mutes game
 * sound while it is up. startTransition slides the sprite in and mutes, while endTransition only
 * raises the static doSlideOut flag. The next Update then restores sound, starts the slide-out
 * tween and reports the stored action to IcentivizedAdListener. When the slide-out finishes, the
 * sprite is hidden and, for intermissions, onIntermissionSlideOutEvent is raised.
 */
using UnityEngine;
using DG.Tweening;

public class AdTransitionDisplay : MonoBehaviour
{
	public enum ACTION {NONE, VIDEO_WATCHED, VIDE_NOT_WATCHED}

	public static AdTransitionDisplay instance = null;
	public Sprite					sprite;
	SpriteRenderer					_sr;
	/// <summary>
	/// Static, so setting it true from any code makes the live instance slide out on its next
	/// Update, which clears it again.
	/// </summary>
	static public bool				doSlideOut = false;
	int								_sfxToggle = 0;
	float							_h;
	float							_topY;
	float							_midY;
	float							_btmY;

	public delegate void OnIntermissionSlideOut();
	public static event OnIntermissionSlideOut onIntermissionSlideOutEvent;

	/// <summary>
	/// Set by other code before endTransition; Update reads it and TransitionEnds resets it to NONE
	/// once the listener has been told.
	/// </summary>
	public ACTION action;

	[Header("Visual Debug")]
	public Color correctColor;
	public Color wrongColor;
	public SpriteRenderer internetConnectionVisual;
	public SpriteRenderer adConnectionVisual;
	
	Transform originalParent;
	bool isIntermission = false;

	void Awake()
	{
		// A second copy destroys itself, so only the first instance persists across scene loads.
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		else 
		{
			instance = this;
		}

		DontDestroyOnLoad(gameObject);

		// Screen pixels are used as local offsets under the camera: with a 1920-pixel-high screen
		// the sprite rests at y = -1920 and leaves at y = 1920.
		_h = Screen.height;
		_topY = _h;
		_midY = 0f;
		_btmY = -_h;

		gameObject.transform.SetParent(Camera.main.transform);

		Vector3 tmp = Vector3.zero;
		transform.position = tmp;

		tmp.z = 1f;
		tmp.y = _btmY;
		transform.localPosition = tmp;

		_sr = gameObject.GetComponent<SpriteRenderer>();
		_sr.enabled = false;

		// Lets these tweens run in real time, unaffected by Time.timeScale.
		DOTween.defaultTimeScaleIndependent = true;
	}

	public void startTransition(bool hideIn = false)		// called by IcentivizedAdListener
	{
		slideIn( hideIn );
		muteGame();
	}

	/// <summary>
	/// currently being called by the AD Transition Screen, this function waits for the animations to complete before 
	/// calling a game event to update the game state once the add has completted (or fails to show)
	/// </summary>
	public void endTransition(bool _isIntermission = false)
	{
		isIntermission = _isIntermission;
		slideOut();
	}


	void slideIn( bool hideIn )
	{
		// Unity's overloaded equality makes this true for a destroyed component, so the call then
		// does nothing.
		if( this == null ) return;

		// Remembered so slideOut can put the sprite back under its earlier parent.
		originalParent = gameObject.transform.parent;

		if (CalendarPopUp.popupBeingDisplayed && GenericCamera.instance)
		{
			gameObject.transform.SetParent(GenericCamera.instance.transform);
		}
		else
		{
			gameObject.transform.SetParent(Camera.main.transform);
		}

		Vector3 pos = transform.localPosition;
		pos.y = _btmY;
		transform.localPosition = pos;

		_sr.enabled = true;
		Sequence slide = DOTween.Sequence();
		slide.Append(transform.DOLocalMoveY( _midY, 0.5f ).SetEase(Ease.OutCubic));
		if( hideIn )
		{
			// With hideIn, the 0.5 s rise starts after a 1 s wait.
			slide.PrependInterval(1);
		}
	}

	void slideOut()
	{
		if (originalParent)
		{
			gameObject.transform.SetParent(originalParent);
		}
		
		doSlideOut = true;
	}

	void slideOutComplete()
	{
		_sr.enabled = false;
		if (onIntermissionSlideOutEvent != null && isIntermission)
		{
			isIntermission = false;
			onIntermissionSlideOutEvent();
		}
	}
	
	void muteGame()
	{
		_sfxToggle = SoundManager.instance.sfxEnabled;
		SoundManager.instance.muteAllForAdvert();
	}

	void restoreGameSound()
	{
		SoundManager.instance.restoreSoundsAfterAdvert( _sfxToggle );
	}

	void Update()
	{
		if(doSlideOut)
		{
			doSlideOut = false;
			restoreGameSound();
			// The slide-out waits 1 s and then rises for 0.8 s, but the listener calls below run
			// at once, not after the tween.
			Sequence slide = DOTween.Sequence();
			slide.Append(transform.DOLocalMoveY( _topY, 0.8f ).SetEase(Ease.InBack));
			slide.PrependInterval(1);
			slide.OnComplete (slideOutComplete);

			if (action == ACTION.VIDEO_WATCHED) 
			{
				IcentivizedAdListener _IAListen = (IcentivizedAdListener) FindObjectOfType (typeof(IcentivizedAdListener));

				_IAListen.VideoWatched();
				if (Debug.isDebugBuild) Debug.Log("???? Unity Ads 2.1 video finished");
				TransitionEnds ();
			} 
			else if (action == ACTION.VIDE_NOT_WATCHED) 
			{
				IcentivizedAdListener _IAListen = (IcentivizedAdListener) FindObjectOfType (typeof(IcentivizedAdListener));

				_IAListen.VideoNotWatched();
				if (Debug.isDebugBuild) Debug.Log("???? Unity Ads 2.1 video NOT finished");
				TransitionEnds ();
			}
		}
	}

	void TransitionEnds() {
		action = ACTION.NONE;
		GameServices.LoadRewardedAd();
	}

	public void ChangeInternetConnectionVisual(bool isCorrect)
	{
		internetConnectionVisual.color = GetResultColor(isCorrect);
	}

	public void ChangeAdConnectionVisual(bool isCorrect)
	{
		adConnectionVisual.color = GetResultColor(isCorrect);
	}

	Color GetResultColor(bool isCorrect)
	{
		return isCorrect ? correctColor : wrongColor;
	}
}
