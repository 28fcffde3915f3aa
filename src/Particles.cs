/*
 * Keeps a fixed pool of sprite particles built from prefabs in Start, and reuses them instead of
 * creating new ones. Add and Burst take a free slot, where a free slot has lifeTime <= 0, and set
 * it moving. Update moves each live particle, counts down its life and fades its colour. Stop
 * hides every particle but keeps the pool. Clear destroys the pool, and Add spawns nothing after
 * that.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Particles : MonoBehaviour
{
	public GameObject[] particleList;
	public bool randomiseOrder;
	public int capacity;
	public static GameObject particlesContainer;

	protected List<Particle> particles;
	protected int life;
	Vector3 DEFAULT_ACC = new Vector3 (0, 0, 0);

	[Serializable]
	public struct FadeOutData
	{
		public float time;
		public float delay;
		public AnimationCurve curve;

		public FadeOutData( float _time, float _delay, AnimationCurve _curve ) {
			time = _time;
			delay = _delay;
			curve = _curve;
		}

		/// <summary>
		/// A time of zero or less turns fading off, which is why the plain Add overload passes 0.
		/// </summary>
		public bool IsEnable() {
			return time > 0.0f;
		}
	}

	[Serializable]
	public struct Particle {
		public GameObject obj;
		public Vector3 acc;
		public Vector3 velocity;
		public float friction;
		public float scale;
		public float deltaScale;
		public float lifeTime;
		public bool isFadeOut;
		public FadeOutData fadeOutData;
		public UnityEngine.Color initialColor;
		public UnityEngine.Color alphaColor;
		[HideInInspector]
		public float alphaTimer;
		public SpriteRenderer spriteRenderer;
	}

	// Use this for initialization
	public void Start ()
	{
		// Integer division drops the remainder: with capacity 10 and 3 prefabs the pool gets 3 of
		// each, 9 in total.
		int particlesPerType = capacity/particleList.Length;
		particles = new List<Particle>(capacity);
		// The container is found by name and kept in a static field, so every Particles instance
		// parents its pool there.
		particlesContainer = GameObject.Find("ParticlesContainer");
		for( int pType=0 ; pType < particleList.Length ; pType++ ) {
			for( int i = 0 ; i < particlesPerType ; i++ ) {
				Particle particle = new Particle();
				particle.lifeTime = 0.0f;
				particle.obj = GameObject.Instantiate( particleList[pType] ) as GameObject;
				particle.obj.transform.SetParent(particlesContainer.transform);
				particle.obj.SetActive(false);
				particle.spriteRenderer = particle.obj.GetComponent<SpriteRenderer>();
				particle.initialColor = particle.spriteRenderer.color;
				particles.Add( particle );
			}
		}

		if (randomiseOrder)
			particles.shuffle( );

	}

		public void Burst( Vector2 pos, 
			int count, 
			Vector2 x_range, 
			Vector2 y_range, 
			Vector2 x_vel_range, 
			Vector2 y_vel_range, 
			float scale, 
			float lifetime)
		{
			// Each particle gets a random offset and velocity inside the given min/max ranges. z
			// is set to 1, friction 1 keeps velocity constant, and there is no gravity.
			for (int i = 0; i < count; i++)
				Add( RalnozoUtils.Vector2to3(pos) + new Vector3( UnityEngine.Random.Range(x_range.x, x_range.y), UnityEngine.Random.Range(y_range.x, y_range.y), 1 ), 
				new Vector3( UnityEngine.Random.Range(x_vel_range.x, x_vel_range.y), UnityEngine.Random.Range(y_vel_range.x, y_vel_range.y), 0 ), 
				1, 
				scale, 
				1, 
				lifetime,
					0);
		}

	public void Add( Vector3 position, Vector3 velocity, float friction, float scale, float deltaScale,
		float lifeTime, float accy = 0 ) {
		FadeOutData fadeOutData = new FadeOutData( 0.0f, 0.0f,  new AnimationCurve() );
		Add( position, velocity, friction, scale, deltaScale, lifeTime, fadeOutData, accy );
	}

	public void Add( Vector3 position, Vector3 velocity, float friction, float scale, float deltaScale,
		float lifeTime, FadeOutData fadeOutData, float accy = 0 ) {
		Vector3 acceleration = new Vector3( 0, accy, 0 );

		if (particles != null) {
			// Reshuffling before the search spreads spawns across prefab types instead of always
			// filling the first free slot.
			if (randomiseOrder && particles.Count > 0)
				particles.shuffle( );
			for( int i = 0 ; i < particles.Count ; i++ ) {
				// Only the first free slot is used. If every particle is alive, the call spawns
				// nothing.
				if( particles[i].lifeTime <= 0.0f ) {
					Particle v = particles[i];
					v.obj.transform.position = position;
					v.velocity = velocity;
					v.acc = acceleration;
					v.friction = friction;
					v.scale = scale;
					// Only the x scale is taken from the scale argument.
					v.obj.transform.localScale = new Vector3( scale, 1, 1 );
					v.lifeTime = lifeTime;
					v.fadeOutData = fadeOutData;

					AnimatedElement ae = v.obj.GetComponent<AnimatedElement>();
					if (ae != null)
					{
						// An animated prefab lives exactly one play of its frames, replacing the
						// lifeTime argument: 12 frames at 24 fps gives 0.5 seconds.
						v.lifeTime = ae.animationSprites.Count * (1.0f / ae.animationFPS);
						ae.init();
						ae.reset();
						ae.start();
					}

					v.alphaTimer = 0.0f;
					v.alphaColor = new Color(v.initialColor.r, v.initialColor.g, v.initialColor.b, 0.0f );
					v.spriteRenderer = v.obj.GetComponent<SpriteRenderer>();
					v.spriteRenderer.color = v.initialColor;
					v.spriteRenderer.enabled = true;
					v.obj.SetActive(true);
					particles[i] = v;
					break;
				}
			}
		}
	}

	public void Stop() {
		if (particles != null) {
			for( int i = 0 ; i < particles.Count ; i++ ) {
				Particle v = particles[i];
				v.lifeTime = 0.0f;
				v.obj.SetActive(false);
				particles[i] = v;
			}
		}
	}
	
	public void Clear() {
		Stop ();

		if (particles != null) {
			for( int i = 0 ; i < particles.Count ; i++ ) {
				Particle v = particles[i];
				Destroy( v.obj );
				particles[i] = v;
			}

			particles.Clear();
		}
	}

    // Update is called once per frame
    void Update()
	{
		for( int i = 0 ; i < particles.Count ; i++ ) {

			if( particles[i].lifeTime > 0.0f ) {
				Particle v = particles[i];
				if (v.obj != null)
				{
					// Acceleration is added to velocity before the move. Friction then multiplies
					// velocity once per frame, so 0.9 cuts it by a tenth each frame.
					v.velocity += v.acc * Time.deltaTime;
					v.obj.transform.position += v.velocity * Time.deltaTime;
					v.velocity *= v.friction;

					v.lifeTime -= Time.deltaTime;
					// Hiding the object here makes the slot free for the next Add.
					if( v.lifeTime <= 0.0f ) {
						v.obj.SetActive(false);
					}

					if( v.fadeOutData.IsEnable() && v.fadeOutData.time > 0.0f && v.alphaTimer < v.fadeOutData.time ) {
						v.alphaTimer += Time.deltaTime;
						// The timer starts at spawn. A curve value of 0 gives the initial colour
						// and 1 gives the same colour fully transparent.
						v.spriteRenderer.color = Color.Lerp( v.initialColor, v.alphaColor, v.fadeOutData.curve.Evaluate( v.alphaTimer / v.fadeOutData.time ) );
					}

					particles[i] = v;
				}
			}
		}
    }
}
