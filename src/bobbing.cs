/*
 * Moves the object between its local position and that position plus amount, looping forever with
 * the given time and easing.
 */
using UnityEngine;
using DG.Tweening;

public class Bobbing : MonoBehaviour {

    public Vector3 amount;    
    public float time;
    public Ease ease;

	// Use this for initialization
	void Start () {
        transform.DOLocalMove(transform.localPosition + amount, time, false).SetLoops<Tweener>(-1, LoopType.Yoyo).SetEase<Tweener>(ease);
	}
}
