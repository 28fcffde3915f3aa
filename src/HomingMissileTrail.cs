/*
 * Steps through the sprites at fps frames per second; when the last frame is passed it wraps to
 * the first sprite and asks the missile given to init to remove this object.
 */
using UnityEngine;

public class HomingMissileTrail : MonoBehaviour
{
    SpriteRenderer _sr;


    public int fps = 15;
    float _fGap;
    float _t;
    int _spriteIndex;

    public Sprite[] sprites;

    HomingMissile _hm;

    private void OnEnable()
    {
        _sr = gameObject.GetComponent<SpriteRenderer>();
        _fGap = 1f/fps;
        _t = 0f;

        _spriteIndex = 0;
        _sr.sprite = sprites[_spriteIndex];
    }

    public void init(HomingMissile hm)
    {
        _hm = hm;
    }

    void Update()
    {
        animateSprites();
    }

    void animateSprites()
    {
        bool bUpdate = false;
        
        _t += Time.deltaTime;

        // Each whole frame interval in the accumulated time is used up, so a slow frame can skip
        // sprites; at 15 fps, 0.15 s moves on two frames.
        while (_t >= _fGap)
        {
            _spriteIndex = _spriteIndex + 1;
            _t -= _fGap;
            bUpdate = true;
        }

        if (bUpdate)
        {
            if (_spriteIndex >= sprites.Length)
            {
                _spriteIndex = 0;
                removeMe();
            }

            _sr.sprite = sprites[_spriteIndex];
        }
    }

    void removeMe()
    {
        _hm.removeTrail(gameObject);
    }
}
