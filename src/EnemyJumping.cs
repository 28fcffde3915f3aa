/*
 * Moves an enemy by timed hops instead of walking. Each physics step it counts consecutive steps
 * in which forward rays hit scenery or cloud platforms, turns around after more than 10, and flips
 * localScale.x to match goingRight. Every 2 seconds, while stompedCnt is zero and
 * canUpdatePosition allows, it applies a jump force and calls animBase.preJump. It turns around
 * first if the previous jump covered under 20 units, unless a wall turn just happened. doJump does
 * nothing, so only this timer makes the enemy jump, and reset sets up the timer again the same way
 * Start does.
 */
using UnityEngine;

public class EnemyJumping : EnemyBase {


	protected float time = 0;
	protected bool dontChangeDirection = false;
	/// <summary>
	/// Counts consecutive colliding physics steps and goes back to zero on any step that is clear.
	/// </summary>
	protected int collidingCnt = 0;
	
	protected Vector3 lastJumpPos;
	
	public bool randomizeStartTime = false;
	public float distanceForCollisionChecks = 8f;
	
	protected override void Start () 
	{
		base.Start();
		time = Time.time;
		
		
		if (randomizeStartTime) {	
			// With int arguments, Random.Range excludes the maximum, so this adds a delay of 0 or
			// 1 second.
			time += Random.Range(0,2);
		}
		
		lastJumpPos = this.transform.position;	
		dontChangeDirection = false;
	}
	
	protected override void FixedUpdate()
	{
		base.FixedUpdate();	
		
		bool hit = IsRightSideColliding();
		if(hit)
		{
			collidingCnt++;
		}
		else
		{
			collidingCnt = 0;
		}
		
		if(collidingCnt > 10)
		{
			collidingCnt = 0;
			changeDirection();
			// Stops the next timed jump from reversing the turn just made because of the
			// short-distance check.
			dontChangeDirection = true;
		}
		
		Vector3 s = this.transform.localScale;
		if(goingRight)
		{
			goingRight = true;
			if(s.x<0) { s.x = -s.x;}
		}
		else if(!goingRight)
		{
			goingRight = false;
			if(s.x>0) { s.x = -s.x;}
		}	
		this.transform.localScale = s;
		
		Vector3 v = this.GetComponent<Rigidbody2D>().velocity;
		// A horizontal speed below 0.1 is set to exactly 0.
		if(Mathf.Abs(v.x) < 0.1f && canUpdatePosition() )
		{
			v.x = 0;
			GetComponent<Rigidbody2D>().velocity = v;
		}		
		
		if(Time.time - time >2 && stompedCnt == 0 && canUpdatePosition() )
		{					
			// A move of under 20 units since the last jump counts as stuck, so the enemy turns
			// around.
			if( (this.transform.position - lastJumpPos).magnitude <20)
			{
				if(dontChangeDirection)
				{
					dontChangeDirection = false;					
				}
				else
				{
					changeDirection();
				}
			}
			
			lastJumpPos = this.transform.position;		
			time = Time.time;
			// The force is applied in the body's local space: 5000 toward goingRight and 15000
			// upward.
			this.GetComponent<Rigidbody2D>().AddRelativeForce( new Vector2(goingRight?5000: -5000, 15000));
			animBase.preJump();
		}
		
		if(canUpdatePosition() )
		{
			state = EnemyBase.STATE.JUMPING;	
		}
		
		updateRotation();
	}
	
	override public void doJump()
	{
		return;
	}
	
	protected bool IsRightSideColliding()
	{		
		int layerMask = LayerMask.GetMask("scenery", "CloudPlatform"); 
		// Both origins are local points, and TransformPoint applies the flipped localScale.x, so
		// they mirror when facing left. TransformDirection ignores scale, so dir keeps its sign.
		// Each ray is 5 units long.
		Vector2 down = new Vector2(distanceForCollisionChecks, 2.2f );
		Vector2 up = new Vector2(distanceForCollisionChecks, 0.2f );
		
		Vector3 dir = goingRight ? Vector3.right : Vector3.left;
		RaycastHit2D hit = Physics2D.Raycast(transform.TransformPoint(down), transform.TransformDirection(dir), 5, layerMask);
		RaycastHit2D hit2 = Physics2D.Raycast(transform.TransformPoint(up), transform.TransformDirection(dir), 5, layerMask);
		Debug.DrawRay(transform.TransformPoint(down), transform.TransformDirection(5 * dir), Color.blue);
		Debug.DrawRay(transform.TransformPoint(up), transform.TransformDirection(5 * dir), Color.blue);
		
		return (hit.collider != null) || (hit2.collider != null);
	}
	
	override public void reset()
	{
		base.reset();
		
		lastJumpPos = this.transform.position;	
		dontChangeDirection = false;
		time = Time.time;
		if (randomizeStartTime) {	
			time += Random.Range(0,2);
		}
	}
	
	/// <summary>
	/// Lets a derived class run EnemyBase.FixedUpdate without this jumping logic.
	/// </summary>
	protected void BaseFixedUpdate()
	{
		base.FixedUpdate();		
	}
}
