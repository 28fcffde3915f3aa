/*
 * Rolls through its sprites when anything on detectionMask overlaps its box collider, choosing the
 * roll direction from the sign of the player's velocity on the axis picked by dir. Frame 0 is the
 * rest frame: the animation runs at 30 fps until it lands back on frame 0.
 */
using UnityEngine;

public class EnemyBlocker : MonoBehaviour {
	public Sprite[] sprites;
	private SpriteRenderer _sr;
	int _spriteIndex;
	private int fps = 30;
	private float _fGap;
	private float _ft;
	public LayerMask detectionMask;
	private BoxCollider2D _box2d;
	public Vector2 dir;
	private int _animateDir = 1;
	private bool _roll;
	void OnEnable () {
		_fGap = 1f/fps;
		_ft = _fGap;
		_spriteIndex = 0;
		_sr = base.gameObject.GetComponent<SpriteRenderer>();
		_sr.sprite = sprites[_spriteIndex];
		_box2d = base.gameObject.GetComponent<BoxCollider2D>();
	}
	void Start()
	{
		var p = transform.position;
		p.x += 8;
		p.y -= 8;
		transform.position = p;
	}
	void Update () {
		animateManager();
		detectManager();
	}
	void animateManager()
	{
		if(_spriteIndex == 0 && !_roll)
		{
			return;
		}
		bool change = false;
		_ft -= Time.deltaTime;
		// The loop steps several frames at once after a long frame time.
		while(_ft <= 0)
		{
			_ft += _fGap;
			_spriteIndex += _animateDir;
			change = true;
		}
		if(change)
		{
			if(_animateDir > 0)
			{
				if(_spriteIndex >= sprites.Length)
				{
					_spriteIndex = 0;
					_roll = false;
				}	
			}
			else
			{
				// Backward rolls wrap from 0 to the last sprite and stop on reaching 0, e.g. with
				// 4 sprites: 0, 3, 2, 1, 0.
				if(_spriteIndex < 0)
				{
					_spriteIndex = sprites.Length - 1;
				}
				else if(_spriteIndex == 0)
				{
					_roll = false;
				}
			}
			_sr.sprite = sprites[_spriteIndex];
		}
	}
	void detectManager()
	{
		Collider2D[] result = Physics2D.OverlapAreaAll(new Vector2(_box2d.bounds.min.x, _box2d.bounds.min.y),
														new Vector2(_box2d.bounds.max.x, _box2d.bounds.max.y),
														detectionMask);
		if(result != null && result.Length > 0)
		{
			var velocity = Player.instance.DeltaVelocity;
			if(dir.x != 0)//horizontal
			{
				if(Mathf.Abs(velocity.x) > 0.1f)
				{
					// Positive velocity plays the sprites backward; speeds of 0.1 or less leave
					// the roll unchanged.
					_animateDir = velocity.x > 0 ? -1 : 1;
					_roll = true;
				}
			}
			else//vertical
			{
				if(Mathf.Abs(velocity.y) > 0.1f)
				{
					_animateDir = velocity.y > 0 ? -1 : 1;
					_roll = true;
				}
			}

		}
	}
}
