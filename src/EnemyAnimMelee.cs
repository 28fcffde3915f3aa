/*
 * Picks a melee enemy's animation from EnemyBase's state each fixed step, after a 1.5 s start
 * delay and while the appear or disappear effect is visible. During an attack it also drives the
 * melee scale from attackScale, one entry per animation frame. Finished stomps and attacks report
 * back through endStomped and endAttacking.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyAnimMelee : EnemyAnimBase 
{	
	public Sprite[] walkingSprites;
	public int walkingFPS;

	public Sprite[] attackingSprites;
	public int attackingFPS;

	public Sprite[] dyingSprites;
	public int dyingFPS;

	public Sprite[] stompedSprites;
	public int stompedFPS;

	public GameObject stompEffectPrefab;
	public Vector3 stompEffectOffset;

	public float[] attackScale;

	private float startTime;
	protected FrameAnimation walking = new FrameAnimation();
	protected FrameAnimation attacking = new FrameAnimation();
	protected FrameAnimation dying = new FrameAnimation();
	protected FrameAnimation stomped = new FrameAnimation();

	// Use this for initialization
	public override void Start () 
	{
		base.Start();

		startTime = Time.time;
		walking.Init(walkingSprites, walkingFPS, true);
		attacking.Init(attackingSprites, attackingFPS, false);
		dying.Init(dyingSprites, dyingFPS, false);
		stomped.Init(stompedSprites, stompedFPS, false);
		
	}
	
	public override void FixedUpdate() {
		
		base.FixedUpdate();

		if(Time.time-sTime<1.5f){
			return;
		}
		if(playingAppear==EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE || playingAppear==EnemyAnimBase.EFFECT_STATE.DISAPPEATING_NOT_VISIBLE){
			return;
		}
		if(enemyBase.state == EnemyBase.STATE.IDLE) {
			walking.UpdateAnimation(spriteRenderer, -1);
		}
		else if(enemyBase.state == EnemyBase.STATE.STOMPED) {
			stomped.UpdateAnimation(spriteRenderer, -1);
			if(stomped.IsFinished())
				enemyBase.endStomped();
		}
		else if(enemyBase.state == EnemyBase.STATE.DYING) {
			dying.UpdateAnimation(spriteRenderer, -1);
			// A zero melee scale while dying.
			enemyBase.setMeleeScale( 0f );
		}
		else if(enemyBase.state == EnemyBase.STATE.ATTACKING){
			attacking.UpdateAnimation(spriteRenderer, -1);
			// The frame index is clamped into attackScale. Example: index 5 with three entries
			// uses attackScale[2]. attackScale needs at least one entry.
			int index = attacking.getIndex();
			if(index < 0) index = 0;
			if(index > attackScale.Length-1) index = attackScale.Length-1;
			enemyBase.setMeleeScale( attackScale[index] );
			if(attacking.IsFinished()){
				// When the attack ends the scale settles at 0.5 before endAttacking.
				enemyBase.setMeleeScale( 0.5f );
				enemyBase.endAttacking();
			}
		}
	}
	
	public override void updateAnimation()
	{
		
	}
	
	public override void setAttackAnimation(){
		attacking.Reset();
	}
	
	public override void setStompAnimation(){
		stomped.Reset();
		GameObject.Instantiate(stompEffectPrefab, transform.position + stompEffectOffset, Quaternion.identity);
	}
	
	public override void setDyingAnimation(){
		dying.Reset();
	}
}
