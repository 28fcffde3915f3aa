/*
 * Animates a zombie enemy, choosing the walking, stomped or dying frames from enemyBase.state each
 * physics step once the startup delay has passed and while the sprite isn't hidden by the appear
 * or disappear effect. When the stomp animation finishes it calls endStomped. setStompAnimation
 * rewinds the stomp frames, spawns a stomp effect and queues a zombie sound, and extraReset moves
 * the object back onto the "enemy" layer.
 */
using UnityEngine;

public class EnemyAnimZombie : EnemyAnimBase {
	
	protected FrameAnimation walking = new FrameAnimation();
	protected FrameAnimation stomped = new FrameAnimation();
	protected FrameAnimation dying = new FrameAnimation();
	
	public Sprite[] walkingSprites;
	public Sprite[] stompedSprites;
	public Sprite[] dyingSprites;
	public int dyingFPS;
	
	public int walkingFPS;
	public int stompedFPS;
	
	public GameObject stompEffectPrefab = null;
	
	public Vector3 stompEffectOffset = Vector3.zero;
	
	// Use this for initialization
	override public void Start () 
	{
		base.Start();		
		walking.Init(walkingSprites, walkingFPS, true);
		stomped.Init(stompedSprites, stompedFPS, false);
		dying.Init(dyingSprites, dyingFPS, false);
	}
	
	
	// FixedUpdate is called once per physics frame
	override public void FixedUpdate()
	{			
		base.FixedUpdate();
		
		if(Time.time - sTime < 1.5f  ) //fix bug visual pop in (but still acive)
		{
			return;
		}
		
		if (playingAppear == EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE ||
			playingAppear == EnemyAnimBase.EFFECT_STATE.DISAPPEATING_NOT_VISIBLE)
		{
			return;
		}
		
		// Only STOMPED, WALKING and DYING advance frames; any other state leaves the current
		// sprite showing.
		if(enemyBase.state == EnemyBase.STATE.STOMPED )
		{
			stomped.UpdateAnimation(spriteRenderer);
			
			if(stomped.IsFinished() )
			{
				enemyBase.endStomped();
			}			
		}
		else if (enemyBase.state == EnemyBase.STATE.WALKING) {
			walking.UpdateAnimation(spriteRenderer);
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
		// The sound is queued through SoundManager rather than played in this call.
		SoundManager.instance.playDelayedSound("zombie", 3.2f, 0.8f);	
	}
	
	
	override public void setDyingAnimation()
	{
		dying.Reset();
	}
	
	override public void extraReset()
	{
		// LayerMask.NameToLayer looks the layer up by name and gives -1 when no layer called
		// "enemy" exists.
		this.gameObject.layer = LayerMask.NameToLayer("enemy");
	}
}
