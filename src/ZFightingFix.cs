/*
 * Raises z by a random amount from 0 to 0.0001 at Start, giving overlapping flat objects slightly
 * different depths.
 */
using UnityEngine;

public class ZFightingFix : MonoBehaviour {
	private float zThreshold = 0.0001f;

	void Start () {
		RandomizePositionZ();
	}

	void RandomizePositionZ() {
		float newZ = transform.position.z + Random.Range(0, zThreshold);
		transform.position = new Vector3(transform.position.x, transform.position.y, newZ);
	}

}
