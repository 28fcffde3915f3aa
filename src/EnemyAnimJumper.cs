/*
 * Picks a jumper's animation each fixed step from EnemyBase's state and the rigidbody's vertical
 * velocity. Stomped and dying play once, and a finished stomp hands control back through
 * endStomped. Otherwise rising plays up and falling plays down, and standing still plays the jump
 * wind-up once before looping idle. Nothing animates for 1.5 s after sTime or while the appear or
 * disappear effect is invisible.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyAnimJumper : EnemyAnimBase 
{
	public Sprite[] idleSprites;
	public int idleFPS;

	public Sprite[] jumpingSprites;
	public int jumpingFPS;

	public Sprite[] upSprites;
	public int upFPS;

	public Sprite[] downSprites;
	public int downFPS;

	public Sprite[] stompedSprites;
	public int stompedFPS;

	public Sprite[] dyingSprites;
	public int dyingFPS;

	public GameObject stompEffectPrefab;
	public Vector3 stompEffectOffset;

	protected FrameAnimation idle = new FrameAnimation();
	protected FrameAnimation jumping = new FrameAnimation();
	protected FrameAnimation up = new FrameAnimation();
	protected FrameAnimation down = new FrameAnimation();
	protected FrameAnimation stomped = new FrameAnimation();
	protected FrameAnimation dying = new FrameAnimation();

	protected bool preparedForJump;
	// Store last Y velocity since it will be 0 on the frame the enemy jumps
	// (the enemy updates velocity before Animation runs, so we never see any
	// velocity in the animation class)
	private float lastYVel;

	// Use this for initialization
	public override void Start () 
	{
		base.Start();

		idle.Init(idleSprites, idleFPS, true);
		jumping.Init(jumpingSprites, jumpingFPS, false);
		up.Init(upSprites, upFPS, true);
		down.Init(downSprites, downFPS, true);
		stomped.Init(stompedSprites, stompedFPS, false);
		dying.Init(dyingSprites, dyingFPS, false);
		
		preparedForJump = false;
	}
	
	public override void FixedUpdate()
	{
		base.FixedUpdate();

		if(Time.time-sTime<1.5f){
			return;
		}

		if(playingAppear==EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE || playingAppear==EnemyAnimBase.EFFECT_STATE.DISAPPEATING_NOT_VISIBLE){
			return;
		}
		
		Vector3 vel = (Vector3)GetComponent<Rigidbody2D>().velocity;
			
		if(enemyBase.state == EnemyBase.STATE.STOMPED){
			stomped.UpdateAnimation(spriteRenderer, -1);
			if(stomped.IsFinished())
				enemyBase.endStomped();
		}
		else if(enemyBase.state == EnemyBase.STATE.DYING){
			dying.UpdateAnimation(spriteRenderer, -1);
		}
		else{
			// Any vertical motion clears preparedForJump and rewinds the wind-up, so the next
			// landing plays it again.
			if(vel.y > 0f){
				up.Reset();
				up.UpdateAnimation(spriteRenderer, -1);
				preparedForJump = false;
				jumping.Reset();
			}
			else if(vel.y < 0){
				down.Reset();
				down.UpdateAnimation(spriteRenderer, -1);
				preparedForJump = false;
				jumping.Reset();
			}
			else if(preparedForJump){
				idle.UpdateAnimation(spriteRenderer, -1);
			}
			else {
				// The wind-up plays only when the previous step was also still. The first still
				// step after a landing therefore shows nothing new.
				if(lastYVel == 0){
					jumping.UpdateAnimation(spriteRenderer, -1);
					if(jumping.IsFinished())
						preparedForJump = true;
				}
			}
			lastYVel = vel.y;
				
		}
			
	}
	
	public override void setStompAnimation(){
		stomped.Reset();
		GameObject.Instantiate(stompEffectPrefab, transform.position + stompEffectOffset, Quaternion.identity);
	}
	
	public override void preJump(){

	}
	
	public override void setDyingAnimation(){
		dying.Reset();
	}
}
