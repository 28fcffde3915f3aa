/*
 * Fades a screen-covering sprite. setFadeIn enables the renderer and fades it in over 0.5 s, then
 * runs the callback and can show a loading graphic. setFadeOut hides that graphic, fades out and
 * disables the renderer.
 */
using UnityEngine;
using DG.Tweening;

public class Fade : MonoBehaviour {

    public delegate void fadeoutCallback();

    SpriteRenderer sr;
    public GameObject loadingGraphic;

    public bool autoFadeIn;
    public bool autoFadeOut;

	// Use this for initialization
	void Start () {
        sr = GetComponent<SpriteRenderer>();

        if(loadingGraphic != null)
            loadingGraphic = Instantiate(loadingGraphic) as GameObject;

        // If both flags are set, autoFadeIn wins.
        if (autoFadeIn)
        {
            setFadeIn(null);
        }else if (autoFadeOut)
        {
            setFadeOut();
        }
	}

    public void setFadeIn(fadeoutCallback f, bool showLoading=false)
    {
        if(!sr.enabled)
            sr.enabled = true;
        sr.DOFade(1f, 0.5f).OnComplete(() =>
        {
            if(f != null)
                f();
            if (loadingGraphic != null && showLoading)
            {
                // The loading graphic is placed at this object's x and y once the fade-in is
                // complete.
                loadingGraphic.transform.position = new Vector3(transform.position.x, transform.position.y);
                loadingGraphic.SetActive(true);
            }
        });
    }

    public void setFadeOut()
    {
        if (loadingGraphic != null)
        {
            loadingGraphic.SetActive(false);
        }
        sr.DOFade(0f, 0.5f).OnComplete(turnoffSpriteRenderer);
    }

	public void turnoffSpriteRenderer() {
		sr.enabled = false;
	}
}
