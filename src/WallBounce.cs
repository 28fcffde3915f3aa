/*
 * When this trigger touches a collider on the "scenery" or "CloudPlatform" layer, it passes that
 * collider's position to the IceDropper in its parents to change direction.
 */
using UnityEngine;

public class WallBounce : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnTriggerEnter2D(Collider2D coll) {
		LayerMask collisionMask = LayerMask.GetMask("scenery"); 
		LayerMask collisionMask2 = LayerMask.GetMask("CloudPlatform"); 
		if (RalnozoUtils.IsLayerInMask(collisionMask, coll.gameObject.layer) || RalnozoUtils.IsLayerInMask(collisionMask2, coll.gameObject.layer)) {
			 transform.GetComponentInParent<IceDropper>().ChangeDirection(coll.transform.position);
		}
	} 
}
