/*
 * Animates the crab's sprite once a one-second cooldown has passed and the parent bullet reports
 * onGround, playing frames at 20 per second. A run stops at frame 11 or on wrapping back to frame
 * 0, and restarts on the next grounded frame. Dead stops all of this.
 */
using UnityEngine;

public class GiantCrabFish : MonoBehaviour
{
	private SpriteRenderer _sr;
	public Sprite[] sprites;
	private int _spriteindex;
	private int fps = 20;
	private float _t;
	private float _fGap;
	private GiantCrabBullet _gcb;
	private bool _animate;
	private float _coolDown = 1.5f;
	bool dead = false;

	void OnEnable()
	{
		_fGap = 1f / (float)fps;
		_t = _fGap;
		_spriteindex = 0;
		_sr = gameObject.GetComponent<SpriteRenderer>();
		_sr.sprite = sprites[_spriteindex];
		_gcb = gameObject.GetComponentInParent<GiantCrabBullet>();
		_animate = false;
		_coolDown = 1f;
	}

    void spriteDisplay()
    {
		bool update = false;

		_t -= Time.deltaTime;
		// The loop catches up on slow frames, advancing one sprite for every 0.05 seconds elapsed.
		while (_t <= 0f)
		{
			_t += _fGap;
			_spriteindex++;
			update = true;
		}

		if (update)
		{
			if (_spriteindex >= sprites.Length)
			{
				_spriteindex = 0;
				_animate = false;
			}
			else if (_spriteindex == 11)
			{
				_animate = false;
			}
			_sr.sprite = sprites[_spriteindex];
		}
	}

	void Update()
	{
		if (dead) return;

		if (_coolDown > 0f)
        {
			_coolDown -= Time.deltaTime;
        }

		if (_coolDown <= 0f && _gcb.onGround)
        {
			_animate = true;
        }

		if (_animate)
        {
			transform.eulerAngles = Vector3.zero;
			spriteDisplay();
		}
    }

	public void Dead()
	{
		dead = true;
	}
}
