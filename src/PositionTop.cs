/*
 * Sets y to the top edge of the main or parent camera's view, minus margin; delayedStart can be
 * rerun.
 */
using UnityEngine;

public class PositionTop : MonoBehaviour {

	public float margin;
	public bool useParentCamera;

	// Use this for initialization
	void Start () {
		delayedStart();
	}

	public void delayedStart() {
		Vector3 tL = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, 0));
		if(useParentCamera && transform.parent.GetComponent<Camera>() != null )
			tL = transform.parent.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0,1,0));

		float edgeT = tL.y;

		Vector3 newPos = transform.position;

		float objectYSize = 0;
		// Lowers the object by the sprite's unscaled max y bound so its top rests on the edge;
		// with no sprite, the pivot rests there.
		if (gameObject.GetComponent<SpriteRenderer>() != null && gameObject.GetComponent<SpriteRenderer>().sprite != null)
			objectYSize = gameObject.GetComponent<SpriteRenderer>().sprite.bounds.max.y;


		newPos.y = edgeT;
		newPos.y -= objectYSize;
		newPos.y -= margin;

		transform.position = newPos;

	}
}
