/*
 * Plays a timed animation and then removes its object: Init splits the given time into three equal
 * waits on a DOTween sequence. After each wait it fires the transition trigger, then 0.1s later
 * the decrease trigger, except the third time, which destroys the GameObject. The callbacks use
 * the Animator cached in Awake.
 */
using DG.Tweening;
using UnityEngine;

public class DizzyStars : MonoBehaviour
{
    private float totalTime;
    private float decreaseStarsTime;
    private const string transitionAnimStr = "Transition";
    private const string decreaseAnimStr = "DecreaseStars";

    private Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void Init(float _totalTime)
    {
        totalTime = _totalTime;
        // For example, a total of 3 gives 1s per stage, and the three 0.1s gaps add 0.3s, so the
        // run lasts totalTime + 0.3s.
        decreaseStarsTime = totalTime / 3;

        Sequence sequence = DOTween.Sequence();

        sequence.AppendInterval(decreaseStarsTime);
        sequence.AppendCallback(Transition);
        sequence.AppendInterval(.1f);
        sequence.AppendCallback(DecreaseStars);

        sequence.AppendInterval(decreaseStarsTime);
        sequence.AppendCallback(Transition);
        sequence.AppendInterval(.1f);
        sequence.AppendCallback(DecreaseStars);

        sequence.AppendInterval(decreaseStarsTime);
        sequence.AppendCallback(Transition);
        sequence.AppendInterval(.1f);
        sequence.AppendCallback(End);
    }

    void Transition()
    {
        anim.SetTrigger(transitionAnimStr);
    }

    void DecreaseStars()
    {
        anim.SetTrigger(decreaseAnimStr);
    }

    void End()
    {
        Destroy(gameObject);
    }
}
