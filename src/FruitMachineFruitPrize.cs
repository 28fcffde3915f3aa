/*
 * Animates a fruit prize from the fruit machine. init picks a sprite set from an integer type and
 * plays it forward until it holds the last frame. tweenToFinish later moves the prize to a target
 * and, on arrival, credits one fruit to the player. It then plays the frames backward, and the
 * object destroys itself after the first one.
 */
using UnityEngine;
using DG.Tweening;

public class FruitMachineFruitPrize : MonoBehaviour 
{
    SpriteRenderer _sr;
    public Sprite[] appleSprites;
    public Sprite[] cherrySprites;
    public Sprite[] bananaSprites;
    public Sprite[] kiwiSprites;
    public Sprite[] orangeSprites;
    public Sprite[] strawberrySprites;

    Sprite[] _curSprites;
    int _spriteIndex;
    float _t;
    float _fGap;
    bool _animForward;
    bool _animBackward;

    /// <summary>
    /// The type codes are public, so they can be changed per instance; typeApple defaults to 0.
    /// </summary>
    public int typeApple;
    public int typeCherry = 1;
    public int typeKiwi = 2;
    public int typeBanana = 3;
    public int typeStrawberry = 4;
    public int typeOrange = 5;

    int _fps = 15;
    public FruitMachineFruitPrize() { }
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        if(_animForward)
        {
            animate();
        }
        else if(_animBackward)
        {
            animate(false);
        }
    }

    void animate(bool forward = true)
    {
        bool increaseSlide = false;

        _t -= Time.smoothDeltaTime;
        // An if rather than a loop, so at most one frame advances per Update however long the
        // frame was.
        if (_t <= 0.0f)
        {
            _spriteIndex += forward ? 1 : -1;//index value, not just increase
            increaseSlide = true;
            _t += _fGap;
        }

        if (increaseSlide)
        {
            if (forward)
            {
                // For example, with 4 frames, forward play shows 1, 2 and 3, then stops holding
                // frame 3.
                if (_spriteIndex >= _curSprites.Length-1)
                {
                    _spriteIndex = _curSprites.Length - 1;
                    _animForward = false;
                }
            }
            else
            {
                // Backward play steps down to 0. The next step reaches -1 and destroys the object
                // before any sprite is assigned.
                if (_spriteIndex < 0)
                {
                    _spriteIndex = 0;
                    _animBackward = false;
                    Destroy(this.gameObject);
                    return;//destroy no updating
                }
            }

            _sr.sprite = _curSprites[_spriteIndex];
        }
    }

    public void init(int typeSelected)
    {
        // The checks run in this order, so if two type fields share a value the earlier branch
        // wins.
        if (typeSelected == typeApple)
        {
            _curSprites = appleSprites;
        }
        else if (typeSelected == typeBanana)
        {
            _curSprites = bananaSprites;
        }
        else if (typeSelected == typeCherry)
        {
            _curSprites = cherrySprites;
        }
        else if (typeSelected == typeKiwi)
        {
            _curSprites = kiwiSprites;
        }
        else if (typeSelected == typeOrange)
        {
            _curSprites = orangeSprites;
        }
        else if (typeSelected == typeStrawberry)
        {
            _curSprites = strawberrySprites;
        }

        _spriteIndex = 0;
        // The renderer is fetched here rather than in Start, so init works as soon as it is called
        // after instantiation.
        _sr = gameObject.GetComponent<SpriteRenderer>();
        _sr.sprite = _curSprites[_spriteIndex];

        _fGap = 1.0f / (float)_fps;
        _t = _fGap;
        _animForward = true;
        _animBackward = false;
    }

    public void tweenToFinish(Vector3 target, float preDelay)
    {
        Sequence seqTween = DOTween.Sequence();
        // The preDelay wait runs first, then a 0.5 second InBack move. giveAFruit fires only when
        // the whole sequence completes.
        seqTween.Append(transform.DOMove(target, 0.5f).SetEase(Ease.InBack));
        seqTween.OnComplete(giveAFruit);
        seqTween.PrependInterval(preDelay);
    }

    void giveAFruit()
    {
        SoundManager.instance.playSound("fruit_collect", Random.Range(-0.3f, 0.3f), 1.0f, false, 1.0f, 128);
        _animBackward = true;
        // The fruit is credited at arrival, at the same moment the reverse animation that ends in
        // destruction begins.
        Player.instance.FruitCount++;
    }
}
