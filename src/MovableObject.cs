/*
 * Moves the object in an endless linear loop. Each pass starts at the original local position
 * shifted by a random vertical offset, tweens by targetPosition over duration with DOTween, then
 * jumps back to a newly shifted start.
 */
using UnityEngine;

using DG.Tweening;

public class MovableObject : MonoBehaviour {
	public Vector3 targetPosition;
	private Vector3 originalPosition;
	private Vector3 temporaryOriginalPosition;
	public float duration = 1.0f;
	public float verticalRandomness = 10.0f;

	// Use this for initialization
	void Start () {
		originalPosition = transform.localPosition;
		temporaryOriginalPosition = originalPosition;
		temporaryOriginalPosition.y += Random.Range(-verticalRandomness, verticalRandomness);
		run();
	}

	void run() {
		transform.DOLocalMove(temporaryOriginalPosition + targetPosition, duration).SetEase(Ease.Linear).OnComplete(restart);
	}

	void restart() {
		temporaryOriginalPosition = originalPosition;
		temporaryOriginalPosition.y += Random.Range(-verticalRandomness, verticalRandomness);
		transform.localPosition = temporaryOriginalPosition;
		run();
	}
	
}
