using UnityEngine;
using System.Collections;

// Requires there to be an EnemyFlying script on this object too
public class FlyingFollow : MonoBehaviour {

	/// <summary>
	/// Also the raycast length and the vertical gap allowed to start hunting.
	/// </summary>
	public float followDist = 100.0f; // How close to the player must be to initiate following.
	public float disengageDist = 200.0f; // How far player must get for blocky to stop hunting.

	/// <summary>
	/// Taken again every frame from the current height, so it tracks the enemy rather than a fixed
	/// altitude.
	/// </summary>
	float cruisingHeight; // The height it will try and return to
	bool patrolling = true;

	Player p;
	EnemyFlying ef;
	bool initialised = false;

	bool following = false; // Whether it is hunting the player or not
	[HideInInspector]
	public bool lowering = false; // Flag for gradual lowering of flying altitute.
	
	public bool Following
	{
		set
		{
			following = value;
		}
		get
		{
			return following;
		}
	}
	// Use this for initialization
	void Start ()
	{
		ef = GetComponent<EnemyFlying>();
	}
	
	// Update is called once per frame
	void Update () {
		// The first frame only records values; the hunt logic starts on the next frame.
		if (!initialised)
		{
			initialised = true;
			cruisingHeight = transform.localPosition.y;
			p = Player.instance;
		}
		else if (p != null)
		{
			// Cleared every frame, so hunting has to be confirmed again each time.
			following = false;
			cruisingHeight = transform.localPosition.y;

			bool isVisible = false;
			// A first hit on "death" counts as sight; a hit on scenery or cloud platform first
			// blocks it.
			RaycastHit2D hit = Physics2D.Raycast(transform.position, p.transform.position - transform.position, followDist, LayerMask.GetMask("CloudPlatform", "scenery", "death"));
			if (hit.collider != null)
			{

				if (hit.collider.gameObject.layer == LayerMask.NameToLayer("death"))
				{
					isVisible = true;
				}
			}

			// Only the vertical gap is compared here; the range limit comes from the ray length.
			if (Mathf.Abs(cruisingHeight - p.transform.position.y ) < followDist && !following && isVisible)
			{
				Debug.DrawLine(transform.position, p.transform.position, Color.green, 0.3f);
				following = true;
				ef.shouldBounce = false;
				patrolling = false;
				lowering = false;
			}

			if (following)
			{
				LayerMask mask = (LayerMask)LayerMask.GetMask("CloudPlatform", "scenery");

				// When following, hit is known to be on "death", so the layer test on it does not
				// pass.
				if ((p.transform.position - transform.position).sqrMagnitude > disengageDist * disengageDist ||
					RalnozoUtils.IsLayerInMask(mask, hit.collider.gameObject.layer))
				{
					
					following = false;
					ef.shouldBounce = true; // Turn bouncing back on
				}
				else
				{
					// Keep updating aim towards player.
					ef.CurrentDirection = ((p.transform.position - transform.position).normalized);
					ef.shouldBounce = false;
				}
			}
			else if(!lowering && !patrolling) // Not already lowering
			{
				ResetToPatrol();
			}

		}
	}
	
	/// <summary>
	/// Goes back to horizontal patrol and bounces away first if already touching scenery.
	/// </summary>
	public void ResetToPatrol()
	{
		patrolling = true;
		following = false;
		ef.shouldBounce = true; // Turn bouncing back on
		
		//Carry on as before
		if (GetComponent<BoxCollider2D>().IsTouchingLayers(LayerMask.GetMask("scenery", "CloudPlatform")))
		{
			ef.Bounce(ef.CurrentDirection, new Vector2(ef.CurrentDirection.x * -1, 0).normalized);
		}

		// Setting it's new patrol direction must be horizontal only.
		ef.CurrentDirection = new Vector2(Mathf.Sign(ef.CurrentDirection.x), 0);		
	}

	/// <summary>
	/// Calls itself every 0.1 s, lowering lower_time each step; e.g. 0.3 gives y -0.2, then -0.1,
	/// then about 0 before the final flat heading.
	/// </summary>
	public IEnumerator ResetToLoweredPatrol(float lower_time)
	{
		lowering = true;
		if (lower_time > 0)
		{
			yield return new WaitForSeconds(0.1f);
			lower_time -= 0.1f;
			ef.CurrentDirection = new Vector2(Mathf.Sign(ef.CurrentDirection.x), -(lower_time));
			StartCoroutine(ResetToLoweredPatrol(lower_time));
		}
		else
		{
			ef.CurrentDirection = new Vector2(Mathf.Sign(ef.CurrentDirection.x), 0);
			following = false;
		}
	}


}
