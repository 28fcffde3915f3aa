/*
 * Adds nothing to EnemyBase except a log message in Start.
 */
using UnityEngine;

public class EnemyStatic : EnemyBase {


	// Use this for initialization
	override protected void Start () 
	{
		base.Start();
		Debug.Log("enemy static start");
	}
	
	 public void movementUpdate()
	 {
	 
	 }
}
