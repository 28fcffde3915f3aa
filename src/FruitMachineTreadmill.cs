/*
 * Animates a four-tile treadmill in the fruit machine room and controls when it grabs the player.
 * setActive and releasePlayer switch both this treadmill and the room's treadmillActive flag.
 * Update animates the tiles only while that flag is set and the player is within 16 units
 * horizontally, running toward the player's facing. init must supply the room before the first
 * Update, because Update reads it.
 */
using UnityEngine;

public class FruitMachineTreadmill : MonoBehaviour
{
    public Sprite[] leftSprites;
    public Sprite[] midSprites;
    public Sprite[] rightSprites;

    int _index;
    float _t;
    float _fGap;

    int _fps = 30;

    public SpriteRenderer leftTileRenderer;
    public SpriteRenderer midLeftTileRenderer;
    public SpriteRenderer midRightTileRenderer;
    public SpriteRenderer rightTileRenderer;

    FruitMachineBonusRoom _br;
    bool _active;

    /// <summary>
    /// This value scales animation time: 0 stops the tiles and 1 gives the full 30 fps.
    /// </summary>
    float _animSpeed = 1.0f;
    int _dir = 1;

	// Use this for initialization
	void Start () 
    {
        _index = 0;
        _fGap = 1.0f / (float)_fps;
        _t = _fGap;
	}

    public void setActive()
    {
        _active = true;
        _br.treadmillActive = true;
    }

    public void init(FruitMachineBonusRoom br)
    {
        _br = br;
    }

    public void releasePlayer()
    {
        Player.instance.releaseFromTreadmill();
        _br.treadmillActive = false;
        _active = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!_active)
            return;

        if (other.gameObject.tag.Contains("Player"))
        {
            // The player is told the treadmill's x position when it touches an active treadmill.
            Player.instance.onTreadmill(transform.position.x);
        }
    }

    void Update() 
    {
        if(_br.treadmillActive)
        {
            if(Mathf.Abs(Player.instance.gameObject.transform.position.x-transform.position.x)<16.0f)
            {
                // Facing right (a positive x scale) runs the frames backward, and facing left runs
                // them forward.
                _dir = Player.instance.gameObject.transform.localScale.x > 0.0f ? -1 : 1;

                // The speed ramps back up by the frame delta, so from 0 it takes about one second
                // to reach 1.
                if (_animSpeed < 1.0f)
                {
                    _animSpeed += Time.smoothDeltaTime;
                    if (_animSpeed > 1.0f)
                        _animSpeed = 1.0f;
                }
            }
            else
            {
                _animSpeed = 0.0f;
            }
        }
        else
        {
            _animSpeed = 0.0f;
        }

        if (_animSpeed > 0.0f)
            animateSprites();
    }

    void animateSprites()
    {
        bool increaseSlide = false;

        _t -= Time.smoothDeltaTime*_animSpeed;
        // A single frame can advance per Update, at intervals stretched by 1 / _animSpeed.
        if (_t <= 0.0f)
        {
            increaseSlide = true;
            _t += _fGap;
            _index += _dir;
        }

        if (increaseSlide)
        {
            // The index wraps by the length of leftSprites, so the mid and right arrays need at
            // least that many frames.
            if (_index < 0)
                _index = leftSprites.Length - 1;
            else if(_index >= leftSprites.Length)
                _index = 0;
        }

        leftTileRenderer.sprite = leftSprites[_index];
        midLeftTileRenderer.sprite = midSprites[_index];
        // Both middle tiles share the same mid frame.
        midRightTileRenderer.sprite = midSprites[_index];
        rightTileRenderer.sprite = rightSprites[_index];
    }
}
