/*
 * A path-following enemy drifts along its route while idle. Once a linecast to the player crosses
 * nothing on the scenery or CloudPlatform layers, it runs a shooting cycle chained through Invoke:
 * StartShooting, FiringState, Shoot, Reload and then Idle. The state field is shared between
 * FixedUpdate and these delayed calls, and Idle cancels every pending Invoke, so the cycle can be
 * cut off at any step. Path time is held while it shoots and credited back in Idle. Stomps, pet,
 * fruit and muscle-yolk hits end it through Die or DieByMuscleYolkAttack, after which FixedUpdate
 * only waits to deactivate it.
 */
using UnityEngine;
using DG.Tweening;
public class Cupid : MonoBehaviour
{
	public enum STATE
	{
		IDLE,
		ALERT,
		AIMING,
		FIRING,
		RELOADING
	};
	private NewEnemyBase neb;
	private AppearDisappear ad;
	private SpriteRenderer sr;
	private AnimatedElement ae;
	private Rigidbody2D rb;
	private OnPath op;
	private EnemyPlayerHelper eph;
	/// <summary>
	/// Starts at IDLE, the enum default. Only IDLE, AIMING and FIRING are assigned here.
	/// </summary>
	STATE state;
	int delay = 0;
	/// <summary>
	/// Fixed steps left before the alert animation may replay. It is set to 120.
	/// </summary>
	int alertDelay;
	public Sprite[] flySprites;
	public Sprite[] alertSprites;
	public Sprite[] noArmsSprites;
	public Sprite[] reloadSprites;
	public Sprite deadSprite;
	public GameObject stompEffectPrefab;
	public Transform Bow;
	public Transform hand;
	public float arrowSpeed = 200.0f;
	public GameObject Arrow;
	private SpriteRenderer bowsr;
	public bool printing = false;
	protected Vector3 oldPosition;
	private bool seePlayer = false;
	private bool alerted = false;
	private bool alerting = false;
	/// <summary>
	/// Level time when aiming began. Zero means no pause is being timed.
	/// </summary>
	private float pauseTime = 0.0f;
	/// <summary>
	/// Fixed steps of forced idling after a shot. It counts down from 30, one per step.
	/// </summary>
	private float idleTime;
	/// <summary>
	/// Set by Reload so that the following Idle starts the cooldown.
	/// </summary>
	private bool shouldWait;
	/// <summary>
	/// Set when a cooldown starts, so that the next aim waits 0.1 s instead of 0.5 s.
	/// </summary>
	private bool justIdled;
	public GameObject heartParticle;
	private int heartTimer = 0;
	public Sprite[] handSprites;
	public Sprite arrowHandSprite;
	public Sprite emptyHandSprite;
	void Start()
	{
		ad=GetComponent<AppearDisappear>();
		sr=GetComponent<SpriteRenderer>();
		ae=GetComponent<AnimatedElement>();
		rb=GetComponent<Rigidbody2D>();
		neb=GetComponent<NewEnemyBase>();
		op=GetComponent<OnPath>();
		eph=GetComponent<EnemyPlayerHelper>();
		bowsr=Bow.GetComponent<SpriteRenderer>();
	}
	/// <summary>
	/// Editor-only cyan ray toward the player. It stops at the first scenery or CloudPlatform hit,
	/// showing what the line-of-sight test sees.
	/// </summary>
	void OnDrawGizmos(){
		Gizmos.color=Color.cyan;
		if(Player.instance!=null){
			if(Physics2D.Linecast(transform.position,Player.instance.transform.position,LayerMask.GetMask(new string[]{"scenery","CloudPlatform"})).collider!=null){
				Gizmos.DrawRay(transform.position,RalnozoUtils.Vector2to3(Physics2D.Linecast(transform.position,Player.instance.transform.position,LayerMask.GetMask(new string[]{"scenery","CloudPlatform"})).point)-transform.position);
			}else{
				Gizmos.DrawRay(transform.position,Player.instance.transform.position-transform.position);
			}
		}
	}
	void FixedUpdate()
	{
		if(!neb.dead){
			// The counters tick once per fixed step. For example, alertDelay 120 lasts 120 steps,
			// which is 2.4 s at a 0.02 s step.
			if(delay>0){
				delay--;
			}
			if(alertDelay>0){
				alertDelay--;
			}
			if(heartTimer>0){
				heartTimer--;
			}
			if(idleTime>0.0f){
				idleTime--;
			}
			// Path motion runs only while idle on a path with nonzero speed. Otherwise velocity is
			// zeroed, so the enemy hovers while aiming or firing.
			if(op!=null && op.path!=null && op.path.speed!=0.0f && state==STATE.IDLE){
				bool dontMove=false;
				// The path position is offset by (8, -8) and added to neb.originalPosition. A NaN
				// in any component skips the move for this step.
				Vector3 currentPosition=new Vector3(op.path.getPosition().x+(8),op.path.getPosition().y-(8),0f);
				if(float.IsNaN(currentPosition.x)){
					dontMove=true;
				}
				if(float.IsNaN(currentPosition.y)){
					dontMove=true;
				}
				if(float.IsNaN(currentPosition.z)){
					dontMove=true;
				}
				if(!dontMove){
					transform.position=neb.originalPosition+currentPosition;
					if(printing){
						op.path.debugPoints();
					}
					Vector3 nextTargetPosition=transform.parent.transform.position+currentPosition;
					if(float.IsNaN(nextTargetPosition.x)){
						nextTargetPosition.x=-1000.0f;
					}
					if(float.IsNaN(nextTargetPosition.y)){
						nextTargetPosition.y=0.0f;
					}
					// Facing follows the horizontal movement. Moving toward larger x gives scale
					// -1, the same value used at 196 when the player is to the right.
					if(oldPosition.x<currentPosition.x){
						transform.localScale=new Vector2(-1,1);
					}
					else if(oldPosition.x>currentPosition.x){
						transform.localScale=new Vector2(1,1);
					}
					oldPosition=currentPosition;
				}
			}else{
				rb.velocity=Vector2.zero;
			}
			// Recomputed every step. Unlike the gizmo code, this line needs Player.instance to be
			// set.
			seePlayer=(Physics2D.Linecast(transform.position,Player.instance.transform.position,LayerMask.GetMask(new string[]{"scenery","CloudPlatform"})).collider==null);
			// During the cooldown, state is forced back to IDLE each step, and the check at 146
			// blocks aiming.
			if(idleTime>0.0f){
				state=STATE.IDLE;
			}
			switch(state){
			case STATE.IDLE:
				if(ad.isVisible()){
					if(printing){
						print(seePlayer);	
					}
					// The alert plays once per sighting. It needs alerted to be false (cleared
					// only when sight is lost), alertDelay 0 and no cooldown. DoneAlerting then
					// restores the fly loop.
					if(seePlayer && !alerted){
						if(alertDelay==0){
							if(idleTime==0.0f){
								alerted=true;
								alertDelay=120;
								ae.init(alertSprites,15,false);
								alerting=true;
								ae.cb=DoneAlerting;
							}
						}
					}
				}	
				if(!seePlayer){
					alerted=false;
				}
				if(seePlayer){
					if(state==STATE.AIMING || state==STATE.FIRING || idleTime>0.0f){
						//nothing
					}else{
						// pauseTime keeps its first value if it is already set, so the whole pause
						// is measured from the first aim.
						if(pauseTime==0.0f){
							pauseTime=Time.timeSinceLevelLoad;
						}
						state=STATE.AIMING;
						if(justIdled){
							Invoke("StartShooting",0.1f);
							justIdled=false;
						}else{
							Invoke("StartShooting",0.5f);
						}
						alertDelay=120;
					}
				}
				break;
			case STATE.ALERT:
				break;
			case STATE.AIMING:
				// Losing sight while aiming calls Idle, which drops the pending StartShooting.
				// Once FIRING, the shot completes anyway.
				if(!seePlayer){
					Idle();
				}
				break;
			case STATE.FIRING:
				break;
			case STATE.RELOADING:
				break;
			}
			// A heart spawns every 18 steps, 15 units to the side and 15 up, rising at 25. Integer
			// Random.Range(-5,5) gives -5 to 4, so the left offset is -20 to -11.
			if(state==STATE.AIMING || state==STATE.FIRING || idleTime>0.0f){
				if(heartTimer==0){
					if(transform.localScale.x>0){
						//right
						GameObject cloud=(GameObject)Instantiate(heartParticle,transform.position+new Vector3(-15+Random.Range(-5,5),15,0f),Quaternion.identity);
						cloud.GetComponent<Rigidbody2D>().velocity=new Vector3(0.0f,25.0f,0.0f);
						heartTimer=18;
					}else if(transform.localScale.x<0){
						//left
						GameObject cloud=(GameObject)Instantiate(heartParticle,transform.position+new Vector3(15+Random.Range(-5,5),15,0f),Quaternion.identity);
						cloud.GetComponent<Rigidbody2D>().velocity=new Vector3(0.0f,25.0f,0.0f);
						heartTimer=18;
					}
				}
			}
			Vector3 playerPos=Player.instance.transform.position;
			// The target bow angle is the z of a look rotation from the player toward the bow,
			// shifted by +90 or -90 by side. slideAngleDegrees with step 5 turns the bow toward
			// it.
			Quaternion rotation=Quaternion.LookRotation(Bow.transform.position-playerPos,Vector3.forward);
			rotation.x=0.0f;
			rotation.y=0.0f;
			// The bow holds still during FIRING, so the arrow leaves at the angle reached by then.
			if(state!=STATE.FIRING){
				if(eph.isPlayerInFront(true) && seePlayer){
					transform.localScale=new Vector3(-1,1,1);
					float z=Bow.rotation.eulerAngles.z;
					z=RalnozoUtils.slideAngleDegrees(z,rotation.eulerAngles.z+90f,5.0f);
					Bow.eulerAngles=new Vector3(0.0f,0.0f,z);
					if(printing){
						print(rotation.eulerAngles);
					}
				}else if(eph.isPlayerInFront(false) && seePlayer){
					transform.localScale=new Vector3(1,1,1);
					float z=Bow.rotation.eulerAngles.z;
					z=RalnozoUtils.slideAngleDegrees(z,rotation.eulerAngles.z-90f,5.0f);
					Bow.eulerAngles=new Vector3(0.0f,0.0f,z);
					if(printing){
						print(rotation.eulerAngles);
					}
				}else{
					// When the player is outside the helper's window or not visible, the bow
					// tweens back to zero over 0.25 s.
					seePlayer=false;
					Bow.transform.DORotate(Vector3.zero,0.25f);
				}
			}
			// The hand follows the bow's angle in the same stepped way.
			if(state==STATE.FIRING || state==STATE.AIMING){
				float z=hand.rotation.eulerAngles.z;
				z=RalnozoUtils.slideAngleDegrees(z,Bow.rotation.eulerAngles.z,5.0f);
				hand.eulerAngles=new Vector3(0.0f,0.0f,z);
			}
			if(ad!=null){
				// While not visible, the body sprite is cleared and the bow renderer hidden. Both
				// return once visible.
				if(!ad.isVisible()){
					ae.enabled=false;
					sr.sprite=null;
					Bow.GetComponent<SpriteRenderer>().enabled=false;
				}else{
					ae.enabled=true;
					bowsr.enabled=true;
				}
			}
		}else{
			// Once dead, the object is deactivated when the player is more than chunkMaxSize+10
			// above it.
			float dist=Player.instance.transform.position.y-transform.position.y;
			if(dist>Level.chunkMaxSize+10){
				gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// CancelInvoke drops any pending StartShooting, FiringState, Shoot, Reload or Idle call. The
	/// hand tween is killed and the hand is hidden and reset to (24,7). The rest runs only when
	/// leaving a non-idle state.
	/// </summary>
	void Idle(){
		CancelInvoke();
		hand.transform.DOKill(false);
		hand.gameObject.GetComponent<SpriteRenderer>().enabled=false;
		hand.transform.localPosition=new Vector3(24,7,0);
		if(state!=STATE.IDLE){
			if(seePlayer){
				if(state!=STATE.AIMING && state!=STATE.FIRING){
					StartShooting();
				}
			}
			if(!alerting){
				ae.init(flySprites,15,true);
			}
			// Example: pauseTime 10.0 with level time now 12.5 passes 2.5 to addToStartTime.
			// Resetting to 0 lets the next aim record a fresh time.
			float timePassed=Time.timeSinceLevelLoad-pauseTime;
			if(op!=null && op.path!=null){
				op.path.addToStartTime(timePassed);
			}
			pauseTime=0.0f;
			// After a completed shot this sets a 30-step cooldown and the quick 0.1 s aim for the
			// next sighting.
			if(shouldWait){
				shouldWait=false;
				idleTime=30.0f;
				justIdled=true;
			}
			state=STATE.IDLE;
		}
	}
	void HideHand(){
		hand.gameObject.GetComponent<SpriteRenderer>().enabled=false;
		if(state!=STATE.IDLE){
			if(!alerting){
				ae.init(flySprites,15,true);
			}
		}
	}
	/// <summary>
	/// Timeline from this call: the hand moves to zero over 0.6 s and then PullBack runs, FIRING at
	/// 0.8 s, Shoot at 1.0 s, Reload at 1.2 s, Idle at 1.6 s.
	/// </summary>
	void StartShooting(){
		state=STATE.AIMING;
		ae.init(noArmsSprites,15,true);
		hand.gameObject.GetComponent<SpriteRenderer>().enabled=true;
		hand.GetComponent<SpriteRenderer>().sprite=arrowHandSprite;
		hand.eulerAngles=new Vector3(hand.eulerAngles.x,hand.eulerAngles.y,45);
		// When the bow's z is 270 or more, the hand starts from (16,-2).
		if(Bow.eulerAngles.z>=270.0f){
			if(Bow.eulerAngles.z<=360.0f){
				hand.localPosition=new Vector3(16,-2,0);
			}
		}
		hand.DOLocalMove(Vector3.zero,0.6f).OnComplete(PullBack);
		Invoke("FiringState",0.8f);
		Invoke("Shoot",1.0f);
	}
	void FiringState(){
		state=STATE.FIRING;
	}
	void PullBack(){
		hand.GetComponent<AnimatedElement>().enabled=true;
		hand.GetComponent<AnimatedElement>().start();
	}
	void Shoot(){
		SoundManager.instance.playSoundInRange("arrow_fire",transform.position,0.8f,false,1.0f,true);
		state=STATE.FIRING;
		hand.GetComponent<AnimatedElement>().enabled=false;
		hand.GetComponent<SpriteRenderer>().sprite=emptyHandSprite;
		Vector3 rot=Bow.rotation.eulerAngles;
		Vector3 scale=new Vector3(1,1,0);
		if(transform.localScale.x<0){
			scale.x=-1.0f;
		}
		GameObject arrow=(GameObject)Instantiate(Arrow,Bow.position,Quaternion.Euler(rot));
		arrow.transform.localScale=scale;
		// Direction is the bow's z angle, flipped by -scale.x. Example: z 0 facing right (scale.x
		// -1) gives velocity (200, 0), and facing left gives (-200, 0).
		Vector2 arrowTrajectory=new Vector2(Mathf.Cos(Bow.rotation.eulerAngles.z*Mathf.Deg2Rad),Mathf.Sin(Bow.rotation.eulerAngles.z*Mathf.Deg2Rad));
		arrow.GetComponent<Rigidbody2D>().velocity=new Vector2(arrowTrajectory.x*arrowSpeed*(-scale.x),arrowTrajectory.y*arrowSpeed*(-scale.x));
		// The hand recoils to (6,3) for bow angles of 270 or more, otherwise to (9.5,-8).
		if(Bow.eulerAngles.z>=270.0f){
			if(Bow.eulerAngles.z<=360.0f){
				hand.DOLocalMove(new Vector3(6,3,0),0.2f);
			}else{
				hand.DOLocalMove(new Vector3(9.5f,-8,0),0.2f);
			}
		}else{
			hand.DOLocalMove(new Vector3(9.5f,-8,0),0.2f);
		}
		Invoke("Reload",0.2f);
	}
	void Reload(){
		ae.init(reloadSprites,15,false);
		hand.gameObject.GetComponent<SpriteRenderer>().enabled=false;
		hand.transform.localPosition=new Vector3(24,7,0);
		// Makes the Idle call below start the cooldown, and alertDelay 120 holds off another
		// alert.
		shouldWait=true;
		Invoke("Idle",0.4f);
		alertDelay=120;
	}
	void DoneAlerting(){
		alerting=false;
		ae.init(flySprites,15,true);
	}
	void OnCollisionEnter2D(Collision2D collision) {
		if (collision.gameObject.tag.Contains("Player") && !neb.dead) {
			foreach(ContactPoint2D cp in collision.contacts){
				Debug.DrawLine(cp.point,cp.point+cp.normal*50,Color.magenta,1.0f);
				Debug.DrawLine(cp.point,cp.point+Player.instance.DeltaVelocity.normalized*50,Color.green,1.0f);
				Debug.DrawLine(cp.point,cp.point+cp.normal*50,Color.magenta,1.0f);
				Debug.DrawLine(cp.point,cp.point+Player.instance.DeltaVelocity.normalized*50,Color.green,1.0f);
				// A stomp needs a contact normal with a non-negative downward component and the
				// player moving mostly down. Example: normalized (0.6,-0.8) dots down to 0.8,
				// which is over 0.2.
				if(Vector3.Dot(cp.normal,new Vector3(0.0f,-1.0f))>=0.0f){
					if(Vector2.Dot(Player.instance.DeltaVelocity.normalized,Vector2.down)>0.2f){
						SoundManager.instance.playSound("enemy_hit3",0.8f);
						PlayerStomp();
						Shake.Instance.DoShakeRotation(0.2f,3.0f);
						ScreenFlash.instance.flashScreen();
						Die();
						// Stops after a stomp, so no other contact is checked.
						break;
					}
				}
				// For each contact that did not stomp, ShouldNewEnemyKillPlayer decides whether
				// the player dies.
				if(Player.instance.ShouldNewEnemyKillPlayer()) {
					Player.instance.StartDeath();
				}
			}
		}
	}
	/// <summary>
	/// The passableEnemy layer stops further contact. The effect spawns 10 units below the player,
	/// who bounces with Stomp(300).
	/// </summary>
	void PlayerStomp(){
		gameObject.layer=LayerMask.NameToLayer("passableEnemy");
		Instantiate(stompEffectPrefab, Player.instance.transform.position+ new Vector3(0,-10,0),Quaternion.identity);
		Player.instance.Stomp(300);
	}
	/// <summary>
	/// CancelInvoke ends the shooting cycle, and neb.dead sends FixedUpdate to its dead branch. The
	/// body pops up at 200 under gravity 100 with colliders off, so it falls through everything.
	/// </summary>
	void Die(){
		CancelInvoke();
		neb.dead = true;
		ae.enabled=false;
		rb.gravityScale=100.0f;
		rb.isKinematic=false;
		rb.velocity=new Vector3(0.0f,200.0f,0.0f);
		sr.sprite=deadSprite;
		Collider2D[] colls=GetComponents<Collider2D>();
		foreach(Collider2D coll in colls){
			coll.enabled=false;
		}
	}
	/// <summary>
	/// The same effects as a stomp, minus the player bounce.
	/// </summary>
	void DeathEffects(){
		SoundManager.instance.playSound("enemy_hit3",0.8f);
		gameObject.layer=LayerMask.NameToLayer("passableEnemy");
		Shake.Instance.DoShakeRotation(0.2f,3.0f);
		ScreenFlash.instance.flashScreen();
	}
	public void petAttack(){
		DeathEffects();
		Die();
	}
	public void RobotFruitContact(){
		DeathEffects();
		Die();
	}
	public void MuscleYolkStop(){
		StopMovementCompletely();
	}
	private void StopMovementCompletely()
	{
		if (rb)
		{
			// Freezes position and rotation in place.
			rb.constraints = RigidbodyConstraints2D.FreezeAll;
			rb.mass = 1.0f;
			rb.velocity = Vector2.zero;
			rb.angularVelocity = 0.0f;
		}
	}
	public void MuscleYolkContact(Vector2 hitVector)
	{
		SoundManager.instance.playSound("enemy_hit3",0.8f);
		gameObject.layer = LayerMask.NameToLayer("passableEnemy");
		Shake.Instance.DoShakeRotation(0.2f, 3.0f);
		ScreenFlash.instance.flashScreen();
		DieByMuscleYolkAttack(hitVector);
	}
	/// <summary>
	/// Unlike Die, gravity is 0 and rotation frozen, so the impulse sends the body drifting along
	/// hitVector.
	/// </summary>
	private void DieByMuscleYolkAttack(Vector2 hitVector)
	{
		CancelInvoke();
		neb.dead = true;
		ae.enabled = false;
		Collider2D[] colls = GetComponents<Collider2D>();
		foreach(Collider2D coll in colls)
		{
			coll.enabled = false;
		}
		rb.Sleep();
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		rb.mass = 1.0f;
		rb.gravityScale = 0.0f;
		rb.velocity = Vector3.zero;
		rb.AddForce(hitVector, ForceMode2D.Impulse);
		sr.sprite = deadSprite;
	}
}
