/*
 * On Start, sets x to the right edge of the main or parent camera's view minus the sprite's
 * unscaled max x bound and margin, so a centred sprite touches the edge.
 */
using UnityEngine;

public class PositionRight : MonoBehaviour {

	public float margin;
	public bool useParentCamera;

	// Use this for initialization
	void Start () {
		Vector3 tL = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));
		if(useParentCamera)
			tL = transform.parent.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1,1,0));

		float edgeR = tL.x;

		Vector3 newPos = transform.position;

		float objectXSize = gameObject.GetComponent<SpriteRenderer>().sprite.bounds.max.x;

		newPos.x = edgeR;
		newPos.x -= objectXSize;
		newPos.x -= margin;

		transform.position = newPos;
	}
}
