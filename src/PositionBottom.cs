/*
 * Moves the object's y to the bottom edge of the main camera's view plus margin, or of the
 * parent's camera when useParentCamera is set and the parent has one; delayedStart can be called
 * again to redo it.
 */
using UnityEngine;

public class PositionBottom : MonoBehaviour {

	public float margin;
	public bool useParentCamera;

	// Use this for initialization
	void Start () {
		delayedStart();
	}

	public void delayedStart() {
		Vector3 screenBL = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
		if(useParentCamera && transform.parent.GetComponent<Camera>() != null )
			screenBL = transform.parent.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0,0,0));

		float edgeB = screenBL.y;

		Vector3 newPos = transform.position;

		float objectYSize = 0;

		newPos.y = edgeB;
		newPos.y += objectYSize;
		newPos.y += margin;

		transform.position = newPos;

	}
}
