/*
 * Runs a cross-shaped hazard whose body fires four arm objects in alternating groups every three
 * seconds. Timing first waits for a whole second of level time divisible by 3, which keeps
 * expanders in phase with each other, then counts down a timer. Each time it runs out, the timer
 * flips the alternation flag, tells every available arm to move and plays one of two sounds.
 * AppearDisappear visibility shows or hides the body and arms, and each arm's room to expand is
 * checked once, on the first show or trigger.
 */
using UnityEngine;
using DG.Tweening;

public class CrossExpander : MonoBehaviour {
	private AppearDisappear _ad;
	private SpriteRenderer _sr;
	private Sprite _s;

	public GameObject armUp;
	public GameObject armDown;
	public GameObject armLeft;
	public GameObject armRight;

	private float _timer;
	private bool _alternater;
	/// <summary>
	/// False until the level clock reaches a multiple of 3; until then Update does nothing else,
	/// including the visibility handling.
	/// </summary>
	private bool _inSync;
	private bool _availabilitySet;
	private bool _upAvail = true;
	private bool _downAvail = true;
	private bool _leftAvail = true;
	private bool _rightAvail = true;
	/// <summary>
	/// Seconds between arm triggers once in sync.
	/// </summary>
	private float _alternateGap = 3;

	void Awake () {
		_ad = GetComponent<AppearDisappear> ();
		_sr = gameObject.GetComponent<SpriteRenderer> ();
		_inSync = false;
		_availabilitySet = false;
		_s = gameObject.GetComponent<SpriteRenderer> ().sprite;
		hideElements ();

	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (!_inSync) {
			// Whole seconds since load: at 3.4s timeCheck is 3, so syncing happens there and the
			// first trigger follows about one second later.
			int timeCheck = Mathf.FloorToInt (Time.timeSinceLevelLoad);
			if (timeCheck % 3 == 0) {
				_timer = 1;
				_inSync = true;
			};
			return;
		}

		if (_timer > 0) {
			_timer -= Time.deltaTime;
		} else {
			_alternater = !_alternater;
			// Adding the gap rather than resetting keeps the overshoot, so triggers do not drift:
			// a timer at -0.02 becomes 2.98.
			_timer += _alternateGap;
			triggerArms ();

            if (_alternater) {
                SoundManager.instance.playSoundInRange("eel_a", transform.position);
            } else {
                SoundManager.instance.playSoundInRange("eel_b", transform.position);
            }
        }

		if (_ad != null) {
			if (!_ad.isVisible ()) {
				if (_sr.enabled) {
					hideElements ();
				}
			} else {
				if (!_sr.enabled) {
					// Restores the sprite captured in Awake before showing.
					_sr.sprite = _s;
					showElements ();
				}
			}
		}
	}

	void showElements () {
		// Arm availability is read once. An arm blocked within 4 units deactivates itself and is
		// skipped by triggerArms from then on.
		if (!_availabilitySet) {
			_availabilitySet = true;
			setArmAvailability ();
		}

		_sr.enabled = true;

		armUp.GetComponent<CrossExpanderArm> ().showAllElements ();
		armDown.GetComponent<CrossExpanderArm> ().showAllElements ();
		armLeft.GetComponent<CrossExpanderArm> ().showAllElements ();
		armRight.GetComponent<CrossExpanderArm> ().showAllElements ();

		armUp.GetComponent<SpriteRenderer> ().enabled = true;
		armDown.GetComponent<SpriteRenderer> ().enabled = true;
		armLeft.GetComponent<SpriteRenderer> ().enabled = true;
		armRight.GetComponent<SpriteRenderer> ().enabled = true;
	}

	void hideElements () {
		_sr.enabled = false;

		armUp.GetComponent<CrossExpanderArm> ().hideAllElements ();
		armDown.GetComponent<CrossExpanderArm> ().hideAllElements ();
		armLeft.GetComponent<CrossExpanderArm> ().hideAllElements ();
		armRight.GetComponent<CrossExpanderArm> ().hideAllElements ();

		armUp.GetComponent<SpriteRenderer> ().enabled = false;
		armDown.GetComponent<SpriteRenderer> ().enabled = false;
		armLeft.GetComponent<SpriteRenderer> ().enabled = false;
		armRight.GetComponent<SpriteRenderer> ().enabled = false;
	}
		
	void triggerArms () {
		if (!_availabilitySet) {
			_availabilitySet = true;
			setArmAvailability ();
		}
		if (_upAvail) {
			armUp.GetComponent<CrossExpanderArm> ().triggerMove (_alternater);
		}

		if (_downAvail) {
			armDown.GetComponent<CrossExpanderArm> ().triggerMove (_alternater);
		}

		if (_leftAvail) {
			armLeft.GetComponent<CrossExpanderArm> ().triggerMove (_alternater);
		}

		if (_rightAvail) {
			armRight.GetComponent<CrossExpanderArm> ().triggerMove (_alternater);
		}

	}

	void setArmAvailability () {
		_upAvail = armUp.GetComponent<CrossExpanderArm> ().expandAvail ();
		_downAvail = armDown.GetComponent<CrossExpanderArm> ().expandAvail ();
		_leftAvail = armLeft.GetComponent<CrossExpanderArm> ().expandAvail ();
		_rightAvail = armRight.GetComponent<CrossExpanderArm> ().expandAvail ();
	}

    private void OnDestroy()
    {
		Destroy (armUp);
		Destroy (armDown);
		Destroy (armLeft);
		Destroy (armRight);
    }

}
