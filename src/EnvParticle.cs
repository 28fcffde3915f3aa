/*
 * Moves an ambient sprite each frame by its velocity plus a sine and cosine wobble on each axis,
 * plays its frame animation, and deactivates it once lifetime and visibility allow. reset restarts
 * the clock, lifetime, animation and direction flips; Start calls it once, and a reactivated
 * object needs it again or its spent lifetime ends it at once.
 */
using UnityEngine;

public class EnvParticle : MonoBehaviour
{
	protected SpriteRenderer sr;
	public Vector3 velocity;

	public float maxLifetime;
	protected float lifetime = 0;

	public bool rain;
	public bool leaf;
	public bool water;
	public bool firefly;
	public bool snow;
	public bool toxic;

	[Header("X AXIS")]
	public bool randomizeXdir;
	public float xSinAmplitude;
	public float xCosAmplitude;

	public float xMult = 1;
	public float yMult = 1;

	[Header("Y AXIS")]
	public bool randomizeYdir;
	public float ySinAmplitude;
	public float yCosAmplitude;

	/// <summary>
	/// Set in reset to 0 or π only when the randomize flag is on; π negates both trig terms,
	/// mirroring the wobble.
	/// </summary>
	float initialXOffset;
	float initialYOffset;

	float startTime;

    [Header("ANIMATIONS")]
    public bool generateOffscreenOnly;
    public bool killOnlyOffScreen;
    public bool killWhenAnimEnds;
    protected FrameAnimation anim = new FrameAnimation();
	public Sprite[] animSprites;
    public int animFPS;

	bool isOnScreen;

	Camera cachedCamera;

    // Use this for initialization
    void Start ()
	{
		sr = GetComponent<SpriteRenderer>();
		cachedCamera = Camera.main;
		reset();
	}
	
	// Update is called once per frame
	void Update ()
	{
		float timePassed = Time.time - startTime;
		// The phase advances 2π per second times xMult or yMult, so a mult of 1 gives one cycle
		// per second; with xSinAmplitude 2 at 0.25 s, x gains 2 that frame.
		Vector3 deltaMove = velocity + new Vector3( xSinAmplitude * Mathf.Sin(initialXOffset + xMult * timePassed * 2 * Mathf.PI) + xCosAmplitude * Mathf.Cos(initialXOffset + xMult * timePassed * 2 * Mathf.PI), ySinAmplitude * Mathf.Sin(initialYOffset + yMult * timePassed * 2 * Mathf.PI) + yCosAmplitude * Mathf.Cos(initialYOffset + yMult * timePassed * 2 * Mathf.PI), 0);

		transform.position += deltaMove;

		float camDist = cachedCamera.orthographicSize;

		isOnScreen = false;

		// x is tested against a fixed range, while y is tested against orthographicSize around the
		// camera's y.
		if( transform.position.x >= 0 )
		if( transform.position.x < 220 )
		if( transform.position.y < cachedCamera.transform.position.y + camDist )
		if( transform.position.y > cachedCamera.transform.position.y - camDist)
		    isOnScreen = true; 

		anim.UpdateAnimation(sr);


		lifetime -= Time.deltaTime;


        // Snow ignores the other kill flags and also needs to be below the player or above camDist
        // + 500.
        if (snow)
        {
            if( lifetime <= 0 && !isOnScreen )
            {
                if ( transform.position.y < Player.instance.transform.position.y || transform.position.y > camDist + 500 )
                {
                    lifetime = 0;
                    gameObject.SetActive(false);
                }
            }
        } else
        if (killOnlyOffScreen)
        {
            if (!sr.isVisible && lifetime <= 0)
            {
                lifetime = 0;
                gameObject.SetActive(false);
            }
        }
        else
        if (lifetime < 0 || ( anim.IsFinished() && killWhenAnimEnds ) )
        {
            lifetime = 0;
            gameObject.SetActive(false);
        }
	}

	public void reset()
	{
		anim.Init(animSprites, animFPS, !killWhenAnimEnds);
        startTime = Time.time;
		lifetime = maxLifetime;

		if (randomizeXdir)
		{
			if (Random.Range(0f, 1f) < 0.5f)
			{
				initialXOffset = 0;
			}
			else
			{
				initialXOffset = Mathf.PI;
			}
		}

		if (randomizeYdir)
		{
			if (Random.Range(0f, 1f) < 0.5f)
			{
				initialYOffset = 0;
			}
			else
			{
				initialYOffset = Mathf.PI;
			}
		}

	}
}
