using UnityEngine;

// Used to position the flying enemy randomly within the stage. Not perfect but it works well enough most times for now.
public class FlyerPlacement : MonoBehaviour {

    public LayerMask mask; // Should be set to "CloudPlatform" and maybe also "scenery"
    int ran = 0;
	// Use this for initialization
	void Start ()
    {
		// ran is 1 to 3 if the upper bound is exclusive, giving 25%, 50% or 75% of the gap.
		ran = Globals.enemyRNG.getSeededRange(GetComponent<EnemyBase>().RandSeed + Globals.lastPlayedDay.DayOfYear,1,4);
        // Cast upwards to find the ceiling
        RaycastHit2D hitUp = Physics2D.Raycast(transform.position, Vector2.up, 500f, mask);

        // Cast downward to find the floor
        RaycastHit2D hitDown = Physics2D.Raycast(transform.position, Vector2.down, 500f, mask);


        Vector3 newPos = transform.position;
        
        // Raycasts hit something
        if (hitUp.collider != null)
        {
        	// Example: floor at 0, ceiling at 100, ran 2 gives y 50. A missing floor hit leaves
        	// hitDown.point at zero.
        	newPos.y =(hitDown.point + (hitUp.point - hitDown.point) * 0.25f*ran).y;
        }
        else // The hitUp cast didn't collide with anything, presumably back in air. Make new ceiling height above level
        {
            // With no ceiling above, the top of the last level chunk is used as the ceiling.
            float levelSize = Level.instance.chunks[Level.instance.chunks.Count - 1].getHeight ();
            float levelHeight = Level.instance.chunks[Level.instance.chunks.Count - 1].transform.position.y;
            float newCeilingHeight = levelHeight + levelSize;
            newPos.y = hitDown.point.y+(newCeilingHeight - hitDown.point.y) * 0.25f * ran;
        }
        transform.position = newPos;
    }
}
