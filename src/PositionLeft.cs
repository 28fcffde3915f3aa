/*
 * Snaps the object's x to the left edge of the main or parent camera's view, plus margin;
 * delayedStart can be rerun.
 */
using UnityEngine;

public class PositionLeft : MonoBehaviour {

	public float margin;
	public bool useParentCamera;

	// Use this for initialization
	void Start () {		
		delayedStart();
	}

	public void delayedStart() {
		Vector3 bL = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, 0));
		if(useParentCamera)
			bL = transform.parent.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0,1,0));

		float edgeL = bL.x;

		Vector3 newPos = transform.position;

		float objectXSize = 0;
		// Adds the sprite's unscaled max x bound, so a centred sprite's left side rests on the
		// edge; with no sprite, the pivot rests there.
		if (gameObject.GetComponent<SpriteRenderer>() != null && gameObject.GetComponent<SpriteRenderer>().sprite != null)
			objectXSize = gameObject.GetComponent<SpriteRenderer>().sprite.bounds.max.x;

		newPos.x = edgeL;
		newPos.x += objectXSize;
		newPos.x += margin;

		transform.position = newPos;

	}
}
