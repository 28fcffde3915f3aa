/*
 * Scales the splash cart by the screen's aspect, moves it off with a DOTween ease, and then fades
 * the images and starts the intro animation on gaf.
 */
using UnityEngine;
using DG.Tweening;

public class scaleSplashScreen : MonoBehaviour
{
	public SpriteRenderer bkg;
	public GameObject cart;
	public GameObject gaf;

	void Start()
	{
		//we break-even at a 1.5 width-ratio
		float beWidth = 1.5f;
		float ratio = (float)Screen.height / (float)Screen.width;

		// Example: a 1920 by 1080 portrait screen gives 1.778 / 1.5 ≈ 1.185, while a ratio of
		// exactly 1.5 leaves the scale at 1.
		float beRatio = ratio/ beWidth;

		Vector3 v3 = new Vector3(beRatio, beRatio, 1);

		cart.transform.localScale = v3;

		// InBack with overshoot 1.3 pulls the cart back slightly before it moves to y 400 over
		// 0.75 s; fin runs on completion.
		cart.transform.DOMove(new Vector3(0, 400, 0), 0.75f, false).SetEase(Ease.InBack, 1.3f).OnComplete(fin);
	}

	public void fin()
	{
		//fade out pix
		cart.GetComponent<SpriteRenderer>().DOFade(0, 0.1f);
		bkg.DOFade(0, 0.5f);

		//start animation
		gaf.GetComponent<Intro>().startAnim();
	}
}
