/*
 * Makes an enemy pulse vertically by recomputing its y scale in updateAnimation.
 */
using UnityEngine;

public class EnemyAnimStatic : EnemyAnimBase {
	
	
	private float startTime;

	// Use this for initialization
	override public void Start () 
	{
		base.Start();
		
		startTime = Time.time;
	}
	
	
	override public void updateAnimation()
	{
		Vector3 a = this.transform.localScale;
		// The y scale stays between 1 and 1.4; for example, at Time.time ≈ 0.157, sin(1.57) ≈ 1
		// gives 1.4.
		a.y = 1 + Mathf.Abs(0.4f*Mathf.Sin(10* Time.time));
		this.transform.localScale = a;
		
	}
}
