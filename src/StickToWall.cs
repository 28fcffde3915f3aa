/*
 * Keeps an enemy pressed against the nearest wall to its right or left. It snaps to the wall once
 * when the appear effect begins, then again every 11 frames while the enemy is alive.
 */
using UnityEngine;

public class StickToWall : MonoBehaviour {

	public bool nearestRight;
	public bool nearestLeft;

	bool initialised;

	private int frameCounter;

	Vector2 lastOffset;
	float height;

	void Start () {
		height = GetComponent<SpriteRenderer>().bounds.size.y;
	}
	
	// Update is called once per frame
	void Update () {
		if (!initialised && GetComponent<EnemyAnimBase>().playingAppear == EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE)
		{
			initialised = true;
			Stick ();
		}
		// The cast is redone only about every 11 frames, not every frame.
		if (frameCounter > 10)
		{
			if (!GetComponent<EnemyWalking> ().dead)
			{
				Stick ();
			}
			frameCounter = 0;
		}
		frameCounter++;
	}

	public void Stick()
	{
		// Only the scenery layer counts as a wall, searched up to 1000 units away.
		RaycastHit2D hit = Physics2D.Raycast (transform.position, nearestRight ? Vector3.right : Vector3.left, 1000,  LayerMask.GetMask (new string[] { "scenery" }));

		Vector3 newPos = hit.point;
		if (nearestRight)
		{
			// Pulls the enemy back 13.5 units off the wall. A hit at x=200 puts the enemy at
			// x=186.5.
			newPos += new Vector3 (-(13.5f), 0,0);
		}
		else
		{
			newPos += new Vector3 (13.5f,0,0);
		}

		// A raycast that hits nothing returns point (0,0), so a miss keeps the last good position.
		if (hit.point == Vector2.zero)
		{
			newPos = lastOffset;
		}

		transform.position = newPos;
		lastOffset = newPos;

	}
}
