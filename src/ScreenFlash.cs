using UnityEngine;

public class ScreenFlash : MonoBehaviour {
	public static ScreenFlash instance;

	SpriteRenderer sr;
	float progress = -1;

	// Start is called before the first frame update
	void Start () {
		instance = this;
		sr = GetComponent<SpriteRenderer> ();
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.X)) {
			Debug.Log ("Flash");
			flashScreen ();
		}

		if (progress < 0) { //Not flashing return
			sr.enabled = false;
			return;
		}

		// The sine value is always overwritten below; the visible curve is the linear ramp up to
		// 0.5 and back down.
		float amt = Mathf.Sin(progress * 3.1415927f);
		if (progress < 0.5f) {
			amt = progress * 2;
		} else {
			amt = 1 - (progress - 0.5f) * 2;
		}
		Color temp = sr.color;
		temp.a = 0.7f * amt;
		sr.color = temp;

		// Steps by a fixed 0.1 per frame, so a flash lasts about ten frames regardless of frame
		// rate.
		progress += 0.1f;
		if (progress > 1) {
			progress = -1;
			temp.a = 0;
			sr.color = temp;
		}
	}

	public void flashScreen () {
		progress = 0;
		sr.enabled = true;
	}
}
