/*
 * Moves and animates a sneeze puff. init, which runs before Start, sets its position, velocity and
 * delay. A delayed puff stays hidden, still and unanimated until the delay runs out. Then its
 * velocity decays by 0.92 each physics step; a speed of 2 drops to about 0.87 after ten steps. Its
 * sprites play at 10 per second, and it destroys itself after the last one.
 */
using UnityEngine;

public class HomingCloudSneezeParticle : MonoBehaviour
{
	public Sprite[] sprites;

	private SpriteRenderer _sr;
	private float _fGap;
	private float _t;
	private int _index;
	private Vector2 _vels;
	private Vector3 _curPos;

	private int _fps = 10;
	private float _startDelay;

	private float _friction = 0.92f;

	void Start()
	{
		_sr = gameObject.GetComponent<SpriteRenderer>();
		_index = 0;
		_fGap = 1f / (float)_fps;
		// Starting at zero makes the first animated frame advance straight to sprite 1.
		_t = 0f;
		_sr.sprite = sprites[_index];
	}

	public void init(Vector2 startVel, Vector3 startPos, float startDelay)
	{
		_vels = startVel;
		_curPos = startPos;
		transform.position = _curPos;

		_startDelay = startDelay;
		if (_startDelay > 0)
		{
			// _sr is not assigned until Start, so the renderer is fetched directly.
			gameObject.GetComponent<SpriteRenderer>().enabled = false;
		}
	}

	void FixedUpdate()
	{
		if (_startDelay > 0)
		{
			_startDelay -= Time.fixedDeltaTime;
			if (_startDelay <= 0)
			{
				gameObject.GetComponent<SpriteRenderer>().enabled = true;
			}
			return;
		}

		frictionMovement();
	}

	void Update()
	{
		if (_startDelay > 0)
		{
			return;
		}
		animateSprites();
	}

	void frictionMovement()
	{
		_curPos = transform.position;
		_vels *= _friction;
		_curPos.x += _vels.x;
		_curPos.y += _vels.y;
		transform.position = _curPos;
	}

	void animateSprites()
	{
		bool update = false;

		_t -= Time.deltaTime;
		while (_t < 0) {
			_t += _fGap;
			_index += 1;
			update = true;
		}

		if (_index >= sprites.Length) {
			_index = 0;
			Destroy(gameObject);
		} 

		if (update)
		{
			_sr.sprite = sprites[_index];
		}
	}

}
