/*
 * Pulses the sprite's alpha over time. With amplitude 1 and offset 0, alpha swings between 0 and
 * 1.
 */
using UnityEngine;

public class PulseAlpha : MonoBehaviour {
	public float amplitude;
	public float frequency;
	public float offset;
	public SpriteRenderer spriteRenderer;

	// Update is called once per frame
	void Update () {
		var a = spriteRenderer.color;
		a.a = (Mathf.Sin(Time.time *frequency)*amplitude+offset+1f)/2f;
		spriteRenderer.color = a;
	}
}
