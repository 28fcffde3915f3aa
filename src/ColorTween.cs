/*
 * On start, tweens the sprite's colour to targetColor over duration seconds, after a 1-second
 * delay.
 */
using UnityEngine;
using DG.Tweening;

public class ColorTween : MonoBehaviour {
    public float duration;
    public Color targetColor;
    SpriteRenderer sr;
    // Use this for initialization
	void Start () {
        sr = GetComponent<SpriteRenderer>();
        sr.DOColor(targetColor, duration).SetDelay(1);
	}
}
