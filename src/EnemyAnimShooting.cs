/*
 * Drives the sprite animation of an enemy that walks and shoots, choosing one FrameAnimation each
 * physics step from enemyBase.state. Shooting fires enemyBase.shootProjectile when the shooting
 * animation reaches SHOOT_FRAME, then calls endShooting once that animation finishes. A stomp
 * plays the stomped animation and calls endStomped when it finishes. The set*Animation methods
 * rewind the matching animation so each new state starts at its first frame, and Start must run
 * first to load the sprite arrays.
 */
using UnityEngine;

public class EnemyAnimShooting : EnemyAnimBase {

	protected FrameAnimation dying = new FrameAnimation();
	protected FrameAnimation stomped = new FrameAnimation();
	protected FrameAnimation walking = new FrameAnimation();
	protected FrameAnimation shooting = new FrameAnimation();
	
	private float startTime;
	
	public Sprite[] dyingSprites = null;
	public int dyingFPS;
	
	public Sprite[] stompedSprites = null;
	public int stompedFPS;
	
	public Sprite[] walkingSprites;
	public int walkingFPS;

	public Sprite[] shootingSprites;
	public int shootingFPS;
	public int SHOOT_FRAME;

	
	public GameObject stompEffectPrefab = null;
	public Vector3 stompEffectOffset = Vector3.zero;
	/// <summary>
	/// Makes the projectile fire only once per shooting cycle, because FixedUpdate checks the frame
	/// index on every physics step; setShootingAnimation clears it.
	/// </summary>
	bool projectiveShotAlready;

	// Use this for initialization
	override public void Start () 
	{
		base.Start();
		startTime = Time.time;
		
		// Only walking is initialised with true; the other three get false, and shooting and
		// stomped depend on IsFinished to hand control back to enemyBase.
		walking.Init(walkingSprites, walkingFPS, true);
		dying.Init(dyingSprites, dyingFPS, false);
		stomped.Init(stompedSprites, stompedFPS, false);
		shooting.Init(shootingSprites, shootingFPS, false);
		projectiveShotAlready = false;
	}
	
	
	override public void FixedUpdate()
	{
		base.FixedUpdate();
		
		// No frame is advanced during the first 1.5 seconds after sTime, but base.FixedUpdate has
		// already run.
		if(Time.time - sTime < 1.5f )
		{
			return;
		}
		
		// Frames are frozen while the appear or disappear effect keeps the sprite hidden.
		if (playingAppear == EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE ||
			playingAppear == EnemyAnimBase.EFFECT_STATE.DISAPPEATING_NOT_VISIBLE)
		{
			return;
		}

		if (enemyBase.state == EnemyBase.STATE.WALKING) {
			walking.UpdateAnimation(spriteRenderer);
		}
		else if(enemyBase.state == EnemyBase.STATE.SHOOTING )
		{
			shooting.UpdateAnimation(spriteRenderer);
			if( shooting.getIndex() == SHOOT_FRAME && !projectiveShotAlready )
			{
				enemyBase.shootProjectile();
				projectiveShotAlready = true;
			}
			
			if(shooting.IsFinished() )
			{
				enemyBase.endShooting();
			}
		}
		else if(enemyBase.state == EnemyBase.STATE.STOMPED )
		{
			stomped.UpdateAnimation(spriteRenderer);
			if(stomped.IsFinished() )
			{
				enemyBase.endStomped();
			}		
		}
		else if(enemyBase.state == EnemyBase.STATE.DYING )
		{
			dying.UpdateAnimation(spriteRenderer);
		}
	}
	
	override public void setStompAnimation()
	{
		stomped.Reset();  
		GameObject go = GameObject.Instantiate(stompEffectPrefab, this.transform.position+stompEffectOffset, Quaternion.identity) as GameObject;
	}
	
	override public void setDyingAnimation()
	{
		dying.Reset();
	}
	
	override public void setShootingAnimation()
	{
		// The flag is cleared together with the rewind so the next shooting cycle can fire again.
		projectiveShotAlready = false;
		shooting.Reset();
	}
}
