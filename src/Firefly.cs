/*
 * Floats an object around the local position it starts at, with sine on x and cosine on y driven
 * by separate phases. Start applies random jitter to phase, amplitude and speed and may flip
 * either axis; Update then advances both phases by their speeds.
 */
using UnityEngine;

public class Firefly : MonoBehaviour
{
	public float ampX;
	public float ampY;

	public float progressX;
	public float progressY;

	public float velX;
	public float velY;

	public float randX;
	public float randY;

	public float randVelX;
	public float randVelY;

	public float randAmpX;
	public float randAmpY;

	public float multX = 1;
	public float multY = 1;

	Vector3 initialLocalPos;

	// Use this for initialization
	void Start ()
	{
		initialLocalPos = transform.localPosition;

		progressX += Random.Range(-1f, 1f) * randX;
		progressY += Random.Range(-1f, 1f) * randY;

		ampX += Random.Range(0f, 1f) * randAmpX;
		ampY += Random.Range(0f, 1f) * randAmpY;

		velX += Random.Range(-1f, 1f) * randVelX;
		velY += Random.Range(-1f, 1f) * randVelY;

		// A flip of multX runs the x phase backwards, reversing direction.
		if (Random.Range(0f,1f) < 0.5f )
			multX *= -1;

		if (Random.Range(0f,1f) < 0.5f )
			multY *= -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
		progressX += velX * Time.deltaTime;
		progressY += velY * Time.deltaTime;

		// Offsets are local, so the object follows its parent's movement.
		transform.localPosition = initialLocalPos + new Vector3(ampX * Mathf.Sin(progressX * multX), ampY * Mathf.Cos(progressY * multY), 0);
	}
}
