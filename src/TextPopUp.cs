/*
 * Moves a text element 100 units up over 1.5 seconds, then destroys this object when the move
 * completes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TextPopUp : MonoBehaviour {

	public Text txt;

	float startTime;
    // Use this for initialization
    void Start () {
        txt.transform.DOMove(txt.transform.position + new Vector3(0f, 100f), 1.5f, false).OnComplete<Tweener>(new TweenCallback(this.finished));
    }

    public void finished()
    {
        Destroy(this.gameObject);
    }
}
