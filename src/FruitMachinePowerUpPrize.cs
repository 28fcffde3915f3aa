/*
 * Animates a power-up prize from the fruit machine. init maps a power-up or wheel selection to a
 * sprite set and plays it forward once, holding the last frame. One of the two tween methods then
 * moves the prize along one or more points and destroys it when the sequence completes.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class FruitMachinePowerUpPrize : MonoBehaviour 
{
    SpriteRenderer _sr;
    public Sprite[] invincibleSprites;
    public Sprite[] shieldSprites;
    public Sprite[] superShieldSprites;
    public Sprite[] magnetSprites;
    public Sprite[] ironSuitSprites;
    public Sprite[] helperEnemySprites;
    public Sprite[] helperSpikesSprites;
    Sprite[] _curSprites;
    int _spriteIndex;
    float _t;
    float _fGap;
    bool _animate;

    int _fps = 15;
    public FruitMachinePowerUpPrize() { }
	// Use this for initialization
	void Start () 
    {
	
	}

    public void init(EmptySlot.PowerUp powerUp)
    {
        // Converts the power-up to a wheel selection type with EmptySlot.GetSelectionByPowerUp,
        // then reuses the selection-based init.
        init(EmptySlot.GetSelectionByPowerUp(powerUp));
    }
    
    public void init(FruitMachineWheelItem.SelectionType type)
    {
        if(type == FruitMachineWheelItem.SelectionType.invicible)
        {
            _curSprites = invincibleSprites;
        }
        else if (type == FruitMachineWheelItem.SelectionType.shield)
        {
            _curSprites = shieldSprites;
        }
        else if (type == FruitMachineWheelItem.SelectionType.superShield)
        {
            _curSprites = superShieldSprites;
        }
        else if (type == FruitMachineWheelItem.SelectionType.magnet)
        {
            _curSprites = magnetSprites;
        }
        else if (type == FruitMachineWheelItem.SelectionType.ironsuit)
        {
            _curSprites = ironSuitSprites;
        }
        else if (type == FruitMachineWheelItem.SelectionType.helper_enemies)
        {
            _curSprites = helperEnemySprites;
        }
        else if (type == FruitMachineWheelItem.SelectionType.helper_spikes)
        {
            _curSprites = helperSpikesSprites;
        }

        _spriteIndex = 0;
        // The renderer is fetched in init rather than Start, so init can run immediately after the
        // prize is created.
        _sr = gameObject.GetComponent<SpriteRenderer>();
        _sr.sprite = _curSprites[_spriteIndex];

        _fGap = 1.0f / (float)_fps;
        _t = _fGap;
        _animate = true;
    }
	// Update is called once per frame
	void Update () 
    {
        if (_animate)
            animate();
	}

    void animate(bool forward = true)
    {
        bool increaseSlide = false;

        _t -= Time.smoothDeltaTime;
        // At most one frame advances per Update; at 15 fps a new frame appears about every 0.0667
        // seconds.
        if (_t <= 0.0f)
        {
            _spriteIndex += forward ? 1 : -1;//index value, not just increase
            increaseSlide = true;
            _t += _fGap;
        }

        if (increaseSlide)
        {
            // Play stops on the last frame. With 5 frames, the sprite goes 0, 1, 2, 3, 4 and then
            // freezes on 4.
            if(_spriteIndex >= _curSprites.Length-1)
            {
                _spriteIndex = _curSprites.Length-1;
                _animate = false;
            }

            _sr.sprite = _curSprites[_spriteIndex];
        }
    }

    public void tweenToDestroy(Vector3 target, float time, float preDelay, Ease easeType)
    {
        Sequence seqTween = DOTween.Sequence();
        seqTween.Append(transform.DOMove(target, time).SetEase(easeType));
        seqTween.OnComplete(removeMe);
        // Prepending the interval delays the move by preDelay, so the object is destroyed after
        // preDelay plus time seconds.
        seqTween.PrependInterval(preDelay);
    }

    public void tweensToDestroy(List<Vector3> targets, float time, float preDelay,Ease easeType)
    {
        Sequence seqTween = DOTween.Sequence();
        for (int i =0; i < targets.Count; i++)
        {
            // The moves are appended one after another, each lasting time and starting from where
            // the previous one ended. For example, 3 targets with time 0.2 and preDelay 0.5 finish
            // after 1.1 seconds.
            seqTween.Append(transform.DOMove(targets[i], time).SetEase(easeType));
        }
        seqTween.OnComplete(removeMe);
        seqTween.PrependInterval(preDelay);
    }

    void removeMe()
    {
        Destroy(gameObject);
    }
}
