using UnityEngine;
using System;

/// <summary>
/// Ice tile that plays its shimmer once at a random interval of 8 to 36 seconds, or at once when
/// the player touches it.
/// </summary>
public class IceTile : MonoBehaviour
{
	public Sprite[] sprites;			//array to animate
	private SpriteRenderer _sr;
	private float _fGap;
	private float _t;
	private int _fps = 15;
	private int _index;
	private bool _animating;
	private float _timeLoop;
	public LayerMask playerMask;
	private BoxCollider2D _bc;

	// Use this for initialization
	void Start ()
	{
		_sr = gameObject.GetComponent<SpriteRenderer>();
		_index = 0;	                            //set to 0
		_fGap = 1f/_fps;						//1 second / number of frames / second
		_t = 0;
		_sr.sprite = sprites[_index];			//set display to first sprite
		_animating = false;
		_timeLoop = UnityEngine.Random.Range(8f, 36f);
		_bc = gameObject.GetComponent<BoxCollider2D>();
	}

	void Update()
	{
		maskDetection();
		if (_animating) {
			 animateSprites();
		} else {
			// Counts down by the fixed step even though this runs in Update, so the real interval
			// depends on frame rate.
			_timeLoop -= Time.fixedDeltaTime;
			if (_timeLoop < 0)  {
				_animating = true;
				_timeLoop = UnityEngine.Random.Range(8f, 36f);
			}
		}
	}

	private void animateSprites()
	{
		// Animate our appearing/disappearing sprite.
		bool changed = false;
		
		_t -= Time.fixedDeltaTime;						//subtract time between updates
		while(_t < 0)								//catchup loop
		{
			_t += _fGap;							//add the gap
			_index++;								//increase index
			changed = true;
		}

		// After the last frame the tile shows frame 0 and stops until the next trigger.
		if (_index >= sprites.Length) {
			_index = 0;
			_animating = false;
		}

		if (changed) {
			// update sprite
			_sr.sprite = sprites[_index];
		}
	}

	private void maskDetection()
	{
		// wake us up if the player is touching us
		if (_animating) {
			return;
		}

		// The area is padded by 2 units on each side so a player standing against the tile also
		// counts.
		Vector2 topleft = new Vector2(_bc.bounds.min.x - 2, _bc.bounds.min.y - 2);
		Vector2 bottomright = new Vector2(_bc.bounds.max.x + 2, _bc.bounds.max.y + 2);
		Collider2D colliding = Physics2D.OverlapArea(topleft, bottomright, playerMask);
		if (colliding != null) {
			_animating = true;
			_timeLoop = UnityEngine.Random.Range(8f, 36f);
		}
	}
}
