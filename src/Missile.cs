using UnityEngine;
using System.Collections;

public class Missile : MonoBehaviour {
	
	// Particle Emissions
	public Particles bits;
	public Particles burst;

	// Timing
	public float lifeTime = 5;
	protected float start;
	protected bool destroying = false;
	
	/// <summary>
	/// Unity Functions
	/// </summary>
	void Start () {
		
		// Save a starting time
		start = Time.time;
	}
	
	void Update () {
		
		// If passage of game time is greater than lifeTime then destroy missile
		if (Time.time - start > lifeTime){
			
			// Set before destroying so a trigger in the same frame does nothing.
			destroying = true;
			
			// This is a failsafe still we need to utilize the particles.
			if (bits != null) {
				bits.Clear();
			}
			
			if (burst != null) {
				burst.Clear();
			}
			
			Destroy (this.gameObject);
			
		}
	}
	
	/// <summary>
	/// Collider Triggers
	/// </summary>
	void OnTriggerEnter2D(Collider2D collider){
		// Throttling, protects from spam collisions in Unity
		if (!destroying) {
			
			// Check for Ground
			if (collider.gameObject.layer == LayerMask.NameToLayer ("scenery") || collider.gameObject.layer == LayerMask.NameToLayer ("CloudPlatform")) {
				// Collider is disabled at once so the burst cannot hit scenery or the player again
				// during the one-second delay.
				GetComponent<Collider2D>().enabled = false;
				
				if (burst != null && bits != null) {

                    SoundManager.instance.playSound("splat", 0.8f);
                    
					// Effects play only when both particle systems are assigned.
					burst.Burst (transform.position, 1, new Vector2 (-2, 2), new Vector2 (0, 2), new Vector2 (-5, 5), new Vector2 (5, -5), 1, 1);
					bits.Burst (transform.position, Random.Range (3, 5), new Vector2 (-2, 2), new Vector2 (0, 2), new Vector2 (-10, 10), new Vector2 (40, -40), 1, 1);
					
				}
				GetComponent<SpriteRenderer>().enabled = false;
				
				
				StartCoroutine(DelayedDestructor());
			}
			
			// Check for Player
			if (collider.gameObject.tag.Contains("Player")) {
                Player player = Player.instance;
				if (player) {
					
					// This is a failsafe still we need to utilize the particles.
					if (bits != null) {
						bits.Clear();
					}
					
					if (burst != null) {
						burst.Clear();
					}

                    // Destroy is deferred to the end of the frame, so StartDeath still runs after
                    // it.
                    Destroy(this.gameObject);
                    player.StartDeath();
				}
			}
		}
	}
	
	/// <summary>
	/// Coroutines
	/// </summary>
	IEnumerator DelayedDestructor(){
		
		// Throttling, protects from spam from other Coroutines
		if (!destroying) {
			// Stops a second DelayedDestructor and the Update timeout from destroying twice.
			destroying = true;
			
			// Wait for a second so the particle effect can trigger
			yield return new WaitForSeconds (1);
			
			if (bits != null) {
				bits.Clear ();
			}
			
			if (burst != null) {
				burst.Clear ();
			}
			
			Destroy (gameObject);
		}
	}
}
