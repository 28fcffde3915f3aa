/*
 * Plays a trophy reveal. Start hides sprites a, b and overlay with near-instant fades, and
 * startSequence starts the anim frame animation and schedules flash for 0.8 seconds later. flash
 * fades a and b in, rotates rotate to 120 degrees, pulses the overlay and plays a sound.
 * Completion callbacks then fade the sprites back out. When the animation finishes, the static
 * image replaces it, and gotoLastFrame jumps straight to that state.
 */
using DG.Tweening;
using UnityEngine;

public class TrophyAppear : MonoBehaviour {
    public GameObject a;
    public GameObject b;
    public GameObject overlay;
    public GameObject rotate;
    public GameObject anim;
    public GameObject animStatic;

    private int delay;
	public TrophyAppear() {
        
	}
	// Use this for initialization
	void Start () {
        a.GetComponent<SpriteRenderer>().DOFade(0, 0.01f);
        b.GetComponent<SpriteRenderer>().DOFade(0, 0.01f);
        overlay.GetComponent<SpriteRenderer>().DOFade(0, 0.01f);
	}
	
	// Update is called once per frame
	void Update () {
	    if(delay > 0) {
            delay--;

            if(delay == 0) {
                anim.SetActive(false);
            }
        } else {
            // Checked every frame, so the swap to animStatic happens on the first frame after
            // BasicAnim reports it has finished.
            if(anim.GetComponent<BasicAnim>().animComplete) {
                animFinished();
            }
        }
    }

    public void gotoLastFrame() {
        anim.GetComponent<BasicAnim>().gotoLastFrame();
        anim.SetActive(false);
        animStatic.SetActive(true);
    }

    public void startSequence() {
        Sequence seq = DOTween.Sequence();
        seq.InsertCallback(0.8f, flash);

        anim.GetComponent<BasicAnim>().play(30);
    }

    private void flash() {
        a.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);
        b.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);

        rotate.transform.DORotate(new Vector3(0, 0, 120), 0.25f, RotateMode.Fast).OnComplete(finished);
        overlay.GetComponent<SpriteRenderer>().DOFade(1, 0.05f).OnComplete(finishedOverlay);

        SoundManager.instance.playSound("calendar_cup", 0.8f, false, 1f);
    }

    private void finishedOverlay() {
        // The overlay stays fully shown for 0.1 seconds before it fades out.
        overlay.GetComponent<SpriteRenderer>().DOFade(0, 0.05f).SetDelay(0.1f);
    }

    private void finished() {
        a.GetComponent<SpriteRenderer>().DOFade(0, 0.05f);
        b.GetComponent<SpriteRenderer>().DOFade(0, 0.05f);
    }

    private void animFinished() {
        animStatic.SetActive(true);
        anim.SetActive(false);
    }
}
