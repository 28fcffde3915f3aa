/*
 * Animates a skeleton soldier that has two phases: a full body, and a head-only phase that begins
 * when its first stomp animation finishes. At that point headOnly is set, the head spin loop is
 * restarted, the EnemyWalking is allowed to jump off cliffs, and the BoxCollider2D gets a fixed
 * height and offset. In the head phase a stomp plays stompedHead, dying plays dyingSkull, and
 * every other state spins the head. setStompAnimation also launches arrow and legs objects on the
 * body's stomp. getMult returns 7.5 instead of 1 in the head phase, and extraReset restores the
 * body phase and the collider saved in Start.
 */
using UnityEngine;

public class EnemyAnimSkullSoldier : EnemyAnimBase {
	
	protected FrameAnimation walking = new FrameAnimation();
	protected FrameAnimation stomped = new FrameAnimation();
	protected FrameAnimation dying = new FrameAnimation();
	protected FrameAnimation dyingSkull = new FrameAnimation();
	protected FrameAnimation headspin = new FrameAnimation();
	protected FrameAnimation stompedHead = new FrameAnimation();
	
	public Sprite[] walkingSprites;
	public int walkingFPS;
	
	public Sprite[] stompedSprites;
	public int stompedFPS;

	public Sprite[] dyingSprites;
	public int dyingFPS;

	public Sprite[] dyingSkullSprites;
	public int dyingSkullFPS;

	public Sprite[] headspinSprites;
	public int headspinFPS;
	
	public Sprite[] stompedHeadSprites;
	public int stompedHeadFPS;
	
	public GameObject arrowPrefab = null;
	public GameObject stompEffectPrefab = null;
	public GameObject legsPrefab = null;
	public Vector3 stompEffectOffset = Vector3.zero;
	
	/// <summary>
	/// These are saved in Start before any stomp changes the collider, so extraReset can put them
	/// back.
	/// </summary>
	protected Vector2 originalBoxColliderOffset;
	protected Vector2 originalBoxCOlliderSize;
	
	public bool headOnly = false;
	
	// Use this for initialization
	override public void Start () 
	{
		base.Start();
		walking.Init(walkingSprites, walkingFPS, true);
		stomped.Init(stompedSprites, stompedFPS, false);
		stompedHead.Init(stompedHeadSprites, stompedHeadFPS, false);
		dying.Init(dyingSprites, dyingFPS, false);
		dyingSkull.Init(dyingSkullSprites, dyingSkullFPS, false);
		headspin.Init(headspinSprites, headspinFPS, true);

		originalBoxCOlliderSize = GetComponent<BoxCollider2D>().size;
		originalBoxColliderOffset = GetComponent<BoxCollider2D>().offset;
	}
	
	
	// FixedUpdate is called once per physics frame
	override public void FixedUpdate()
	{			
		base.FixedUpdate();
		
		if(Time.time - sTime < 1.5f ) //fix bug visual pop in (but still acive)
		{
			return;
		}
		
		if (playingAppear == EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE ||
			playingAppear == EnemyAnimBase.EFFECT_STATE.DISAPPEATING_NOT_VISIBLE)
		{
			return;
		}
		
		// headOnly selects the animation set. It is set only after the body's stomp animation ends
		// and is cleared only by extraReset.
		if(headOnly)
		{
			if(enemyBase.state == EnemyBase.STATE.STOMPED )
			{
				stompedHead.UpdateAnimation(spriteRenderer);
				
				if(stompedHead.IsFinished() )
				{
					enemyBase.endStomped();
				}			
			}
			else if(enemyBase.state == EnemyBase.STATE.DYING )
			{
				dyingSkull.UpdateAnimation(spriteRenderer);
			}
			else
			{
				headspin.UpdateAnimation(spriteRenderer);	
			}
		}
		else
		{
			if(enemyBase.state == EnemyBase.STATE.STOMPED )
			{
				stomped.UpdateAnimation(spriteRenderer);
			
				if(stomped.IsFinished() )
				{
					enemyBase.endStomped();
					// endStomped runs first, and the next FixedUpdate takes the head branch.
					// Rewinding headspin makes the spin start from its first frame.
					headOnly = true;
					headspin.Reset();
					// This cast needs enemyBase to be an EnemyWalking; any other type throws
					// InvalidCastException here.
					EnemyWalking eb = (EnemyWalking)enemyBase;
					eb.shouldJumpOffCliffs = true;
					
					BoxCollider2D b = GetComponent<BoxCollider2D>();				
					// The x values are kept, and only the height and vertical offset are set to
					// fixed head values.
					b.offset = new Vector2(b.offset.x, 6.74f);
					b.size = new Vector2(b.size.x, 15.78f);					
				}				
			}
			else
			{
				// In body mode every state other than STOMPED, DYING included, shows the walking
				// loop.
				walking.UpdateAnimation(spriteRenderer);
			}
		}
	}
	
	override public void setStompAnimation()
	{
		stomped.Reset();
		// Both are rewound because headOnly decides in FixedUpdate which of the two plays.
		stompedHead.Reset();
		GameObject go = GameObject.Instantiate(stompEffectPrefab, this.transform.position+stompEffectOffset, Quaternion.identity) as GameObject;
		// Arrow and legs are spawned only for a stomp on the full body.
		if(!headOnly )
		{	
			GameObject arrow = GameObject.Instantiate(arrowPrefab, this.transform.position, Quaternion.identity) as GameObject;
			// The new objects are parented under Level.additionalFixableStuff and copy the enemy's
			// scale, so a left-facing enemy gives mirrored pieces.
			arrow.transform.parent = Level.additionalFixableStuff.transform;
			arrow.transform.localScale =this.transform.localScale;
			
			// The arrow flies straight up at 200 and spins at 95.
			Vector3 v = arrow.GetComponent<Rigidbody2D>().velocity;
			v.y = 200;
			v.x = 0;
			arrow.GetComponent<Rigidbody2D>().velocity = v;
			arrow.GetComponent<Rigidbody2D>().angularVelocity = 95;
			
			GameObject legs = GameObject.Instantiate(legsPrefab, this.transform.position, Quaternion.identity) as GameObject;
			legs.transform.parent = Level.additionalFixableStuff.transform;
			legs.transform.localScale = this.transform.localScale;
			
			// Both components of the velocity read back are overwritten, so the legs go straight
			// up at 90 and spin the opposite way at -95.
			Vector3 v2 = arrow.GetComponent<Rigidbody2D>().velocity;
			v2.y = 90;
			v2.x = 0;
			legs.GetComponent<Rigidbody2D>().velocity = v2;
			legs.GetComponent<Rigidbody2D>().angularVelocity = -95;
		}		
	}

	override public void setDyingAnimation()
	{
		dyingSkull.Reset();
	}
	
	override public float getMult()
	{
		if(headOnly)
		{
			return 7.5f;
		}
		return 1.0f;
	}
	
	override public void extraReset()
	{
		// Restores the body phase: head mode off, cliff jumping off, and the collider size and
		// offset saved in Start.
		headOnly = false;
		EnemyWalking eb = (EnemyWalking)enemyBase;
		eb.shouldJumpOffCliffs = false;
		
		BoxCollider2D b = GetComponent<BoxCollider2D>();				
		b.size = originalBoxCOlliderSize; 
		b.offset = originalBoxColliderOffset;
	}
}
