/*
 * Runs a pressable button for the fruit machine. When the player collides with it, it triggers the
 * machine and pushes the display up. It then locks itself until a delayed reset tween returns the
 * display, and replays its sprite animation once. _avail is the lock that ties push, reset and
 * pushComplete together.
 */
using UnityEngine;
using DG.Tweening;

public class FruitMachineButton : MonoBehaviour
{
    public GameObject fruitMachineRoom;
    FruitMachine _fm;
    Vector3 _pos;
    bool _avail;

    public GameObject buttonDisplay;
    SpriteRenderer _sr;
    public Sprite[] sprites;
    float _fGap;
    float _t;
    int _index;
    public BoxCollider2D _b2d;

    int _fps = 15;

    bool _animate = true;

    public FruitMachineButton() { }

    // Use this for initialization
    void Start () 
    {
        _fm = fruitMachineRoom.GetComponent<FruitMachine>();
        _pos = buttonDisplay.transform.localPosition;
        _avail = true;
        _sr = buttonDisplay.GetComponent<SpriteRenderer>();
        _index = 0;
        // At 15 fps the frame gap is about 0.0667 seconds.
        _fGap = 1.0f / (float)_fps;
        _t = _fGap;
        _sr.sprite = sprites[_index];
        _b2d = gameObject.GetComponent<BoxCollider2D>();
    }

    void Update()
    {
        if (_animate)
            animateSprites();
    }

    void animateSprites()
    {
        bool increaseSlide = false;

        _t -= Time.smoothDeltaTime;
        // The loop catches up on long frames. For example, with _t at 0.0667 and a delta of 0.15,
        // _t goes to -0.083, then -0.017, then 0.05, so two frames advance.
        while (_t < 0.0f)
        {
            _t += _fGap;
            ++_index;
            increaseSlide = true;
        }

        // After the last frame the animation stops and shows frame 0 again, so each press plays
        // the sequence through once. It also plays once after Start, because _animate begins true.
        if (_index >= sprites.Length)
        {
            _index = 0;
            _animate = false;
        }

        if (increaseSlide)
            _sr.sprite = sprites[_index];
    }



    void OnCollisionEnter2D(Collision2D coll)
    {
        if (!_avail)
            return;

        string tag = coll.gameObject.tag;

        if (tag == "Player")
        {
            _fm.buttonTrigger();
            push();
            _animate = true;
        }
    }

    void push()
    {
        // The offset is applied to the stored rest position, so repeated presses never accumulate
        // drift.
        Vector3 pos = _pos;
        pos.y += 12;
        buttonDisplay.transform.localPosition = pos;

        DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();
        seq.Append(buttonDisplay.transform.DOLocalMoveY(pos.y, 0.1f).SetEase(DG.Tweening.Ease.Linear));

        _avail = false;

        SoundManager.instance.playSound("machine_button", 0.8f, false, 1.0f);

        // After 0.25 seconds, reset tweens back to rest over 0.1 seconds. The button stays locked
        // for roughly 0.35 seconds in all.
        base.Invoke("reset", 0.25f);
    }

    void reset()
    {
        DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();
        seq.Append(buttonDisplay.transform.DOLocalMoveY(_pos.y, 0.1f).SetEase(DG.Tweening.Ease.Linear)).OnComplete(pushComplete);
    }

    void pushComplete()
    {
        _avail = true;
    }
}
