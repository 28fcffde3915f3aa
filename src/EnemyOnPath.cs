/*
 * Places the enemy at originalPosition plus the OnPath path position each frame, faces it in the
 * direction of travel, and kills the player on contact.
 */
using UnityEngine;


public class EnemyOnPath : EnemyBase {
	
	protected Vector3 oldPosition;
	
	protected OnPath op;
	
	// Update is called once per frame
	override public void Update () {
		op = this.GetComponent<OnPath>();
		if(op!=null && op.path != null && op.path.speed!=0)
		{
			// The path position is shifted by +8 in x and -8 in y.
			Vector3 p = new Vector3(op.path.getPosition().x+8f, op.path.getPosition().y - 8f, 0);
		    this.transform.position = originalPosition + p;	
			
			// Facing right (scale 1) only when x grew since last frame; no change in x faces left.
			if(oldPosition.x - p.x < 0) 
			{
				this.transform.localScale= new Vector3(1, 1, 1);
			}
			else
			{
				this.transform.localScale= new Vector3(-1, 1, 1);
			}
			
			oldPosition = p;
		}		
	}
	
	
	protected override void OnCollisionEnter2D(Collision2D collision) 
	{
        if(collision.collider.gameObject.tag == "Player")
        {        
            // Kills Player.instance, not the object that collided.
            Player p = Player.instance;
            if (p)
            {
                p.StartDeath(false);
            }
		}
	}
	
}
