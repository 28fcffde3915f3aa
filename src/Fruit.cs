/*
 * Drives a collectible that bobs in place until it is pulled toward the player or toward a given
 * transform, and that can be frozen, shown again or restored. Each FixedUpdate picks one mode: the
 * pull to the player comes first, then the pull to a transform, then bobbing unless stopped. reset
 * does nothing until Start has run.
 */
using UnityEngine;

public class Fruit : MonoBehaviour
{
	public enum Type
	{
		NONE = -1,
		STRAWBERRY = 0,
		APPLE = 1,
		BANANA,
		CHERRY,
		KIWI,
		ORANGE,
		Length
	}

	public bool pickedUp = false;

	public int fruitID = 0;

	protected Vector3 originalPosition;
	
	private bool _magnetiseToPlayer = false;
	private bool _magnetiseToTransform = false;
	private Transform _targetTransform = null;
	public float playerMagnetSpeed = 0.005f;
	private float _journeyFraction = 0.0f;

	SpriteRenderer sr;

	bool started = false;
	bool stopped = false;

	public static Type GetRandomType()
	{
		// Integer Range excludes the maximum, so results run from STRAWBERRY to ORANGE (0 to 5),
		// never NONE or Length.
		return (Type)Random.Range(0, (int)Type.Length);
	}
	
	void Start ()
	{
		sr = GetComponent<SpriteRenderer>();

		originalPosition = transform.localPosition;

		// A Gem tag adds 1 and a LargeGem tag adds 5 to the player's running fruit total.
		if(this.gameObject.tag == "Gem")
		{
			Player.instance.fruitsTotalCount ++;
		}
		else if(this.gameObject.tag == "LargeGem")
		{
			Player.instance.fruitsTotalCount += 5;
		}

		if (this.GetComponentInParent<TileMap>() != null && this.GetComponentInParent<TileMap>().chunkNumber > Globals.unlockedCheckpointNumber)
		{
			this.gameObject.SetActive(false);
		}

		_magnetiseToPlayer = false;
		_magnetiseToTransform = false;

		started = true;
		
		pickedUp = false;
	}

	public bool printing = false;
	
	private void FixedUpdate()
	{
		if (_magnetiseToPlayer)
		{
			if (Player.instance.dying)
			{
				_magnetiseToPlayer = false;
				return;
			}
			Vector3 cur = transform.position;
			Vector3 end = Player.instance.transform.position;
			end.x -= 8f;
			// Each step moves the fruit a growing fraction of the distance still left from where
			// it is now, so it eases in: at the default speed of 0.005 the first step covers 0.5%
			// of the gap and the tenth covers 5%.
			_journeyFraction += playerMagnetSpeed;
			// With the ironsuit power the target is 16 units higher and the fraction grows twice
			// as fast, capped at 1.
			if (Player.instance.getCurPower() == Player.Power.ironsuit)
			{
				end.y += 16f;
				_journeyFraction += playerMagnetSpeed;
				if (_journeyFraction > 1)
				{
					_journeyFraction = 1;
				}
			}

			cur.x = cur.x * (1- _journeyFraction) + end.x * _journeyFraction;
			cur.y = cur.y * (1 - _journeyFraction) + end.y * _journeyFraction;
			
			this.transform.position = cur;
		}
		else if( _magnetiseToTransform && _targetTransform != null)
		{
			Vector3 cur = transform.position;
			Vector3 end = _targetTransform.position;
			end -= new Vector3(5.5f,-6.5f);
			
			// The fraction creeps up by 0.0002 per step until it passes 0.01 after 51 steps, then
			// grows by 0.0082 per step. The target is the transform shifted 5.5 left and 6.5 up.
			_journeyFraction += 0.0002f;
			if( _journeyFraction > 0.01f )
			{
				_journeyFraction +=  0.008f;
			}
			if( printing )
			{
				print( _journeyFraction );
			}
			if(_journeyFraction>1)
			{
				_journeyFraction = 1;
			}
			
			cur.x = cur.x * (1- _journeyFraction) + end.x * _journeyFraction;
			cur.y = cur.y * (1 - _journeyFraction) + end.y * _journeyFraction;
			
			this.transform.position = cur;
		}
		else if (!stopped)
		{
			// x sits 2 units right of the start, and y swings by up to 2 units on a sine whose
			// phase depends on x; the int cast snaps y to whole units.
			this.transform.localPosition = new Vector3(originalPosition.x + 2
			                                           , (int)(originalPosition.y + (Mathf.Sin(Time.timeSinceLevelLoad * 7 + originalPosition.x / 16)) * 2)
			                                           , originalPosition.z);
		}
	}
	
	public void magnetiseFruit()
	{
		// The fraction restarts only when the fruit is not already heading to the player, and this
		// mode overrides any pull toward a transform.
		if (!_magnetiseToPlayer)
		{
			_journeyFraction = 0.0f;
		}
		
		_magnetiseToTransform = false;
		_magnetiseToPlayer = true;
	}
	
	public void magnetiseFruitToTransform(Transform t)
	{
		if (!_magnetiseToPlayer)
		{
			if ( !_magnetiseToTransform)
			{
				_journeyFraction = 0.0f;
			}
			
			_magnetiseToTransform = true;
			_targetTransform = t;
			if( sr != null )
			{
				this.sr.sortingOrder = 1;
			}
		}
	}

    public void stop()
    {
        _magnetiseToPlayer = false;
        _magnetiseToTransform = false;
        stopped = true;
        this.sr.sortingOrder = -2;
    }
	
	public void appear()
	{
        this.sr.enabled = true;
        this.GetComponent<CircleCollider2D>().enabled = true;
        this.sr.sortingOrder = -2;
		pickedUp = false;
	}
	
	public void reset()
	{
		if (started)
		{
			this.playerMagnetSpeed = 0.005f;
			stopped = false;
			transform.position = originalPosition;
			_magnetiseToPlayer = false;
			_magnetiseToTransform = false;
			if( sr == null )
			{
				sr = GetComponent<SpriteRenderer>();
			}
			this.sr.enabled = true;
			this.GetComponent<CircleCollider2D>().enabled = true;
			this.sr.sortingOrder = -2;
			
			pickedUp = false;
		}
	}
}
