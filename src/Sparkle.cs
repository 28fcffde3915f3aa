/*
 * Periodically restarts this object's AnimatedElement at a random spot within width/height of its
 * starting local position.
 */
using UnityEngine;

public class Sparkle : MonoBehaviour {

	public Vector3 originalPos;
	public float delay = 3f;
	private float lastTime;

	public float width = 1f;
	public float height = 1f;

	public float timeOffset;
	// Use this for initialization
	void Start () {
		originalPos = transform.localPosition;
		// With delay 3 and timeOffset 0, the first sparkle fires between 4 and 7 s after Start.
		lastTime = Time.time + Random.Range (delay - 2f, delay + 1f) + timeOffset;
	}
	
	// Update is called once per frame
	void Update () {
		if ((Time.time - lastTime) > delay) {
			GetComponent<AnimatedElement> ().reset ();
            // Later sparkles come every 2.5 to 3.5 s.
            lastTime = Time.time + Random.Range (-0.5f, 0.5f);
			transform.localPosition = originalPos + new Vector3 (Random.Range (-width, width), Random.Range (-height, height), 0);
		}
	}
}
