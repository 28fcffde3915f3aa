/*
 * Makes an enemy jump when the player's jump allowance drops below its maximum and the player is
 * within 125 units vertically. It then shows the jumping sprite while rising and the falling
 * sprite while descending. It can only jump again after it has landed and the player's allowance
 * is back at maximum.
 */
using UnityEngine;

/// <summary>
/// The jump class is the list for the angler fish elite type enemy
/// </summary>
public class Jump : MonoBehaviour {

	public Vector2 jumpForce;
	public Sprite jumpingSprite , fallingSprite;

	private Player player;
	private bool jumped = false;

	/// <summary>
	/// Unity Functions
	/// </summary>
	void Awake(){

        // Takes the Player component from the root of the object tagged Player, not from the
        // tagged object itself.
        player = GameObject.FindGameObjectWithTag("Player").transform.root.GetComponent<Player>();
	}
	void Update () {
		if(!GetComponent<EnemyWalking>().dead){

			if(!jumped){

				if(player.JumpAllowance < player.MaxJumpAllowance && !jumped){

					if(Mathf.Abs(transform.position.y - player.transform.position.y) < 125){

						jumped = true;
						DoJump ();

					}


				}
			}
			else if(GetComponent<Rigidbody2D>().velocity.y <= 0){
				if(GetComponent<EnemyWalking>().grounded){
					if(player.JumpAllowance == player.MaxJumpAllowance)
						jumped = false;
				}
				else{
					GetComponent<SpriteRenderer> ().sprite = fallingSprite;
				}
			}else{
				GetComponent<SpriteRenderer> ().sprite = jumpingSprite;
			}
		}
	}
	public void DoJump(){

        Rigidbody2D rb = GetComponent<Rigidbody2D>();

        var force = jumpForce;
	    // Keeps the size of the horizontal jump force but points it the way the body is already
	    // moving; Mathf.Sign returns 1 for zero, so a standing enemy jumps to the right.
	    force.x = Mathf.Abs(force.x)*Mathf.Sign(rb.velocity.x);
		rb.velocity = force;
	}
}
