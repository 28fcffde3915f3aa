/*
 * A sprite that, after animateToSkull, plays its frames once at 15 frames per second and stops on
 * the last frame. resetSprite goes back to the first frame and halts.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class PoisonMeterUnit : MonoBehaviour
{
    private SpriteRenderer _sr;

    public Sprite[] sprites;

    private int _index;
    private float _fGap;
    private float _t = 0;
    private bool _animate;
    private int _fps = 15;

    // Use this for initialization
    void Awake()
    {
        _sr = this.gameObject.GetComponent<SpriteRenderer>();
        _index = 0;
        _fGap = 1.0f / _fps;

        _t = 0;

        _sr.sprite = sprites[_index];

        _animate = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (_animate)
        {
            animateSprites();
        }
    }

    public void animateToSkull()
    {
        _animate = true;
    }

    public void resetSprite()
    {
        _index = 0;
        _sr.sprite = sprites[_index];
        _animate = false;
    }

    void setSprite(int i)
    {
        if (i == _index) return;
        _sr.sprite = sprites[_index];

    }

    void animateSprites()
    {
        bool changedSprite = false;
        _t -= Time.smoothDeltaTime;
        // Drains the frame timer and advances one frame for each 1/15 s gap used up, so a long
        // frame can skip several sprites. The first call always advances, because the timer starts
        // at 0.
        while (_t < 0)
        {
            _t += _fGap;
            _index += 1;
            changedSprite = true;
        }

        if (_index >= sprites.Length)
        {
            _animate = false;
            _index = sprites.Length - 1;
            return;
        }

        if (changedSprite)
        {
            _sr.sprite = sprites[_index];
        }
    }
}
