/*
 * Moves a sprite from a start point to one or more targets with a DOTween sequence, then destroys
 * its own GameObject when the sequence completes. The interval prepended to the sequence delays
 * the whole motion by preDelay.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CheckpointFruitCostAnim : MonoBehaviour {

    public Sprite[] sprites;
    
	// Use this for initialization
	void Start () {
        // Tweens created after this run on unscaled time, so they still play while Time.timeScale
        // is 0.
        DOTween.defaultTimeScaleIndependent = true;
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void initSingleTween(Sprite s, Vector3 startPos, Vector3 endPos, float preDelay, float tweenTime, Ease easeType)
    {
        this.gameObject.GetComponent<SpriteRenderer>().sprite = s;
        this.transform.position = startPos;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(this.transform.DOMove(endPos, tweenTime).SetEase(easeType));
        sequence.OnComplete(removeMe);
        sequence.PrependInterval(preDelay);
    }

    public void initMultiTween(Sprite s, Vector3 startPos, List<Vector3> targetPos, float preDelay, float tweenTime, Ease easeType)
    {
        this.gameObject.GetComponent<SpriteRenderer>().sprite = s;
        this.transform.position = startPos;

        Sequence sequence = DOTween.Sequence();
        // Legs play back to back: three targets with tweenTime 0.4 and preDelay 0.2 finish after
        // 1.4 seconds.
        for (int i = 0; i < targetPos.Count; i++)
        {
            sequence.Append(this.transform.DOMove(targetPos[i], tweenTime).SetEase(Ease.OutCirc));
        }
        sequence.OnComplete(removeMe);
        sequence.PrependInterval(preDelay);
    }

    private void removeMe()
    {
        Destroy(this.gameObject);
    }
}
