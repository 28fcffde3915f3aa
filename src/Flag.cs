/*
 * Plays an opening sprite animation and then a waving one, started by showFlag and advanced in
 * FixedUpdate. Opening is held back, with its one-second delay restarted, while the camera reports
 * the other screen or, when ads are removed, while the flag is more than 5 units above the player.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
	public Sprite[] flagOpenSprites;
	public int flagOpenFPS;

	public Sprite[] flagWaveSprites;
	public int flagWaveFPS;

	protected FrameAnimation flagOpen = new FrameAnimation();
	protected FrameAnimation flagWave = new FrameAnimation();

	protected SpriteRenderer sr;

	private bool opening = false;
	private bool waving = false;

	private float openedTime;

	private GameCamera cachedGameCamera;

	// Use this for initialization
	void Start ()
	{
		sr = GetComponent<SpriteRenderer>();

		flagOpen.Init(flagOpenSprites, (float)flagOpenFPS, false);
		flagWave.Init(flagWaveSprites, (float)flagWaveFPS, true);
		cachedGameCamera = Camera.main.GetComponent<GameCamera>();
	}
	
	// Update is called once per frame
	void FixedUpdate ()
	{
		if (opening)
		{
			if(cachedGameCamera.isOnOtherScreen())
			{
				openedTime = Time.time;
				return;
			}

			if (AdsManager.instance.AreAdsRemoved())
			{
				if (this.transform.position.y - Player.instance.transform.position.y > 5f)
				{
					openedTime = Time.time;
					return;
				}
			}

			// For the first second after opening is allowed, the open animation is held at its
			// start.
			if (Time.time - openedTime < 1.0f)
			{
				flagOpen.Reset();
				return;
			}

			flagOpen.UpdateAnimation(sr, -1);
			if (flagOpen.IsFinished())
			{
				opening = false;
				waving = true;
				flagWave.Reset();
			}
		}
		else if (waving)
		{
			flagWave.UpdateAnimation(sr, -1);
		}
	}

	public void showFlag()
	{
		if (!opening && !waving)
		{
			opening = true;
			openedTime = Time.time;
		}
	}
}
