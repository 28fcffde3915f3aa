/*
 * Moves the object in a sine wave around its start point.
 */
using UnityEngine;

public class SineMovement : MonoBehaviour {
	public float amplitude;
	public float offset;

	public Vector2 multiplier;
	public float frequency = 1f;

	// Update is called once per frame
	void Update () {
		Vector3 localPos = transform.localPosition;
		// The sine is used as a velocity and scaled by deltaTime, so position swings by about
		// amplitude/frequency on each axis.
		localPos += new Vector3 (Mathf.Sin(Time.time *frequency)*amplitude* multiplier.x * Time.deltaTime,
			Mathf.Sin (Time.time * frequency) * amplitude * multiplier.y * Time.deltaTime, 0);
		transform.localPosition = localPos;
	}
}
