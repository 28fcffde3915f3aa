/*
 * Keeps one banner across scene loads, attached to the main camera, and loops through its sprites
 * at _fps frames per second. showReminder drops it into view after a 3 s delay. A press and
 * release both inside the sprite bounds calls GameServices.OnNoAdsBannerPress. Any mouse release
 * after at least 3 s of visibility slides it back up and deactivates it.
 */
using UnityEngine;
using UnityEngine.Analytics;
using LeapDay;

using UnityEngine.UI;

using DG.Tweening;

public class NoAdsReminder : MonoBehaviour {


	void Awake() {
		// The first instance is kept and persists; any later copy destroys itself.
		if (!instance) {
			instance = this;
			DontDestroyOnLoad (this.gameObject);
		} else {
			Destroy (this.gameObject);
			return;
		}
	}
	// Use this for initialization
	void Start () {
		cachedCamera = Camera.main;

		_sr = gameObject.GetComponent<SpriteRenderer> ();
		_index = 0;
		// At 15 fps each sprite frame lasts about 0.067 s.
		_fGap = 1.0f / _fps;
		_t = 0;

		_sr.sprite = sprites [_index];
		_h = _sr.bounds.size.y;

		// Hidden, it sits one sprite height above the top edge; shown, its centre is 0.4 of its
		// height below the top edge. The z of 200 is in camera-local space.
		_startPos = new Vector3 (0, cachedCamera.orthographicSize + _h, 200);
		_onScreenPos = new Vector3 (0, cachedCamera.orthographicSize - _h * 0.4f, 200);

        if (Globals.isIphoneX)
        {
            _onScreenPos += Globals.iPhoneXOffset;
        }

		var v3 = new Vector3 (0, 0, 0);
		transform.position = v3;
		transform.parent = cachedCamera.transform;
		transform.localPosition = _startPos;
		isVisible = false;
		unavailable = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (isVisible) {
			_timeVisible += Time.deltaTime;
		}
		animateSprites ();
		clickListener ();
	}

	int _fps = 15;

	public void showReminder()
	{
		if (isVisible) {
			return;
		}
		_timeVisible = 0;
		isVisible = true;
		unavailable = false;
		gameObject.SetActive (true);
		Sequence s = DOTween.Sequence ();
		s.Append (transform.DOLocalMoveY (_onScreenPos.y, 0.6f).SetEase(Ease.OutBack, 1.5f, 0.2f));
		// PrependInterval holds the drop back by 3 s.
		s.PrependInterval (3);
	}
	private void hideReminder()
	{
		// _timeVisible also counts the 3 s pre-drop delay. unavailable blocks a second hide while
		// one is running and blocks clicks.
		if (_timeVisible < 3f || unavailable) {
			return;
		}
		unavailable = true;

		Sequence s = DOTween.Sequence ();
		s.Append (transform.DOLocalMoveY (_startPos.y, 0.6f).SetEase(Ease.InBack, 1.1f, 0.2f));
		s.OnComplete (hideAll);
		s.PrependInterval (1);
	}

	private void hideAll()
	{
		gameObject.SetActive (false);
		isVisible = false;
	}

	private void animateSprites()
	{
		bool changed = false;
		// The while loop can advance several frames in one call if _t has fallen far below zero.
		_t -= Time.fixedDeltaTime;
		while (_t < 0)
		{
			_t += _fGap;
			_index++;
			changed = true;
		}
		if ( _index >= sprites.Length ) {
			_index = 0;
		}
		if ( changed ) {
			_sr.sprite = sprites [_index];
		}
	}

	Vector3 touchPos = new Vector3(0f, 0f, 0f);
	bool _clickAvail = false;

	public bool unavailable;

	public bool isVisible = false;

	void clickListener(){
		if (unavailable) {
			return;
		}

		if (Input.touchCount > 0) {
			touchPos = cachedCamera.ScreenToWorldPoint (Input.GetTouch (0).position);
		} else {
			touchPos = cachedCamera.ScreenToWorldPoint (Input.mousePosition);
		}

		// A click counts only if both the press and the release fall inside the sprite.
		if (Input.GetMouseButtonDown (0)) {
			if (vectorIntersect (touchPos)) {
				_clickAvail = true;
			} else {
				
				_clickAvail = false;
			}
		} else if (Input.GetMouseButtonUp (0)) { //Released now
			if (_clickAvail) {
				if (vectorIntersect (touchPos)) {

					clicked ();
				} 
					
				_clickAvail = false;
			}  
			// Any release tries to hide the banner, inside it or not.
			hideReminder();
		}
	}

	private bool vectorIntersect(Vector3 v3){
		// Each edge is pulled in by 0.01 units, so touches right on the border miss.
		if (v3.x < _sr.bounds.min.x+0.01f) {
			return false;
		}
		if (v3.x > _sr.bounds.max.x-0.01f) {
			return false;
		} 
		if (v3.y < _sr.bounds.min.y+0.01f) {
			return false;
		}
		if (v3.y > _sr.bounds.max.y-0.01f) {
			return false;
		} 
		return true;
	}

	public void clicked(){
		GameServices.OnNoAdsBannerPress ();
	}

	SpriteRenderer _sr;
	public Sprite[] sprites;

	float _fGap;
	float _t;

	int _index;
	Vector3 _startPos, _onScreenPos;

	float _h;
	float _timeVisible;

	public static NoAdsReminder instance;

	private Camera cachedCamera;

}
