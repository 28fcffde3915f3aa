/*
 * Shows the fruity bonus sign as a continuously looping 15 fps animation. The animation uses one
 * of two sprite sets, chosen by State. updateState swaps the set and restarts from frame 0; asking
 * for the current state again does nothing.
 */
using UnityEngine;

public class FruityBonusDisplay : MonoBehaviour
{
    SpriteRenderer _sr;

    public Sprite[] spritesSeq;//as you pick stuff, goes through these
    public Sprite[] spritesFlash;//flashes when player balances on machine for too long
    Sprite[] _curSprites;

    float _fGap;
    float _t;
    int _index;

    int _fps = 15;

    public enum State
    {
        NORM,//as you hit stuff, switches sprites here
        FLASH
    }

    State _state;

    public FruityBonusDisplay() { }

    // Use this for initialization
    void Start () 
    {
        _sr = gameObject.GetComponent<SpriteRenderer>();
        _index = 0;
        _fGap = 1.0f / (float)_fps;
        _t = _fGap;

        _state = State.NORM;
        _curSprites = spritesSeq;

        _sr.sprite = _curSprites[_index];
    }

    public void updateState(State newState)
    {
        // This early return prevents a repeated request from restarting the animation every time.
        if (_state == newState)
            return;

        _state = newState;

        _t = _fGap;
        _index = 0;
        if(newState == State.FLASH)
        {
            _curSprites = spritesFlash;
        }
        else if (newState == State.NORM)
        {
            _curSprites = spritesSeq;
        }
        _sr.sprite = _curSprites[_index];
    }

    void Update()
    {
        animateSprites();
    }

    void animateSprites()
    {
        bool increaseSlide = false;

        _t -= Time.smoothDeltaTime;
        // The loop catches up on long frames, and the index then wraps to 0 so the current set
        // repeats indefinitely.
        while (_t < 0.0f)
        {
            _t += _fGap;
            ++_index;
            increaseSlide = true;
        }

        if (_index >= _curSprites.Length)
        {
            _index = 0;
        }

        if (increaseSlide)
            _sr.sprite = _curSprites[_index];
    }
}
