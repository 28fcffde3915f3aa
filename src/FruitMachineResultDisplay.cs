/*
 * Plays the fruit machine's status animations. setResultAnimation selects a sprite set and a
 * loop-start frame for the requested display type. Update advances at 30 fps; after the last frame
 * it jumps back to the loop start rather than to 0. This gives an intro that plays once and a tail
 * that repeats.
 */
using UnityEngine;

public class FruitMachineResultDisplay : MonoBehaviour
{
    public enum DisplayType
    {
        welcome,
        lose,
        spin,
        win_fruit,
        win_powerup,
        no_fruit
    }

    public Sprite[] winFruitSprites;//loop from 40
    public Sprite[] winPowerUpSprites;//loop from 40
    public Sprite[] loseSprites;//loop from 29
    public Sprite[] spinSprites;//loop from 0
    public Sprite[] welcomeSprites;//loop from 0
    public Sprite[] noFruitSprites;
    Sprite[] _curSprites;
    SpriteRenderer _sr;
    int _index;

    int _fps = 30;
    float _fGap;
    float _t;
    int _loopStart;
    bool _animate;

    public FruitMachineResultDisplay() { }
	// Use this for initialization
	void Awake () 
    {
        _sr = gameObject.GetComponent<SpriteRenderer>();
        _index = 0;
        // At 30 fps the gap between frames is about 0.0333 seconds.
        _fGap = 1.0f / (float)_fps;
        // _t starts at 0, so the first animated Update advances straight away.
        _t = 0.0f;
	}

    public void setResultAnimation(DisplayType type)
    {
        if(type == DisplayType.welcome)
        {
            _curSprites = welcomeSprites;
            _loopStart = 0;
        }
        else if (type == DisplayType.win_fruit)
        {
            _curSprites = winFruitSprites;
            _loopStart = 40;
        }
        else if (type == DisplayType.win_powerup)
        {
            _curSprites = winPowerUpSprites;
            _loopStart = 40;
        }
        else if (type == DisplayType.lose)
        {
            _curSprites = loseSprites;
            _loopStart = 29;
        }
        else if (type == DisplayType.spin)
        {
            _curSprites = spinSprites;
            _loopStart = 0;
        }
        else if (type == DisplayType.no_fruit)
        {
            _curSprites = noFruitSprites;
            _loopStart = 0;
        }

        // A single-frame set is shown statically and never animated.
        if(_curSprites.Length == 1)
            _animate = false;
        else
            _animate = true;

        // Each call restarts at frame 0, so the intro part plays again.
        _index = 0;
        _sr.sprite = _curSprites[_index];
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
        // The loop can skip several frames in one Update if the frame took longer than the gap.
        while (_t < 0.0f)
        {
            _t += _fGap;
            ++_index;
            increaseSlide = true;
        }

        // For example, a 50-frame win_fruit set plays 0 to 49 and then repeats 40 to 49. If the
        // loop start is the last frame, the animation stops and holds it.
        if (_index >= _curSprites.Length)
        {
            _index = _loopStart;
            if (_loopStart == _curSprites.Length - 1)
                _animate = false;
        }

        if (increaseSlide)
            _sr.sprite = _curSprites[_index];
    }
}
