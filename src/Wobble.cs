/*
 * Rocks the object about z forever: it starts at -wobbleAmount and yoyos to +wobbleAmount, with
 * each half-swing lasting wobbleSpeed seconds.
 */
using UnityEngine;

using DG.Tweening;

public class Wobble : MonoBehaviour {

    public float wobbleAmount;
    public float wobbleSpeed;
    public Ease easeType;

    // Use this for initialization
    void Start () {
        transform.localRotation = Quaternion.Euler(0, 0, -wobbleAmount);
        transform.DOLocalRotate(new Vector3(0, 0, wobbleAmount), wobbleSpeed).SetLoops(-1, LoopType.Yoyo).SetEase(easeType);
	}
	
}
