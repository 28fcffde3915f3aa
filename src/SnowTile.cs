/*
 * A snow block whose object name sets what it reveals: nothing, a fruit, or one of seven spike
 * sprites. While still snow, each Update checks an area one unit larger on every side than its
 * collider for the player. On contact it waits 0.2 s, plays the player's melt animation and
 * switches to the reveal state; 0.15 s later it either hides itself or turns into a deadly trigger
 * spike. While the player is dying, or when the tile is re-enabled during death or respawn, a
 * revealed tile spawns a reset effect after 0.5 s and turns back to snow after 0.8 s. Disabling
 * the tile resets it at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SnowTile : MonoBehaviour
{
	public enum state
	{
		snow,
		nothing,
		spike,
		fruit
	}

	private BoxCollider2D _bc;
	private float leftEdge;
	private float rightEdge;
	private float topEdge;
	private float btmEdge;
	
	public Sprite[] sprites;
	
	private SpriteRenderer _sr;
	private int _spriteIndex;
	private Player _playerInstance;
	private bool _playerFound;
	private float _timeToReveal = 0.15f;

	private GameObject _bg;
	public Sprite[] bgSprites;
	private int _bgSpriteIndex;

	public Sprite[] spikeSprites;
	private int _revealSpriteIndex;

	public GameObject resetAnimPF;
	private bool _animateTheReset;

	private bool _triggered;
	public LayerMask playerMask;

	private state _curState;
	private state _revealState;

	/// <summary>
	/// Set by PetIce; this spike is shown again when this tile melts.
	/// </summary>
	private GameObject coveredSpike;

	public void AddCoveredSpike(GameObject _coveredSpike)
	{
		coveredSpike = _coveredSpike;
	}

	void Start()
	{
		int childCount = transform.childCount;
		for(int i = 0; i < transform.childCount; i++)
		{
			if(transform.GetChild(i).gameObject.name.Contains("snow_tile_back"))
			{
				// _bg must be found here, since reset and Update use it without checking for null.
				_bg = transform.GetChild(i).gameObject;
			}
		}
		//set state depending on name
		if(gameObject.name.Contains("snow_tile_1"))
		{
			_revealState = state.nothing;
		}
		else if(gameObject.name.Contains("snow_tile_2"))
		{
			_revealState = state.spike;
			_revealSpriteIndex = 0;
		}
		else if(gameObject.name.Contains("snow_tile_3"))
		{
			_revealState = state.spike;
			_revealSpriteIndex = 1;
		}
		else if(gameObject.name.Contains("snow_tile_4"))
		{
			_revealState = state.spike;
			_revealSpriteIndex = 2;
		}
		else if(gameObject.name.Contains("snow_tile_5"))
		{
			_revealState = state.spike;
			_revealSpriteIndex = 3;
		}
		else if(gameObject.name.Contains("snow_tile_6"))
		{
			_revealState = state.spike;
			_revealSpriteIndex = 4;
		}
		else if(gameObject.name.Contains("snow_tile_7"))
		{
			_revealState = state.spike;
			_revealSpriteIndex = 5;
		}
		else if(gameObject.name.Contains("snow_tile_8"))
		{
			_revealState = state.spike;
			_revealSpriteIndex = 6;
		}
		else if(gameObject.name.Contains("snow_tile_fruit"))
		{
			// The fruit is spawned only when this tile's chunk is at or before the unlocked
			// checkpoint, 2 units down and 1 unit left of the tile, with a collider radius of 6.
			_revealState = state.fruit;
			//is it too late to spawn the fruit? Does it come near checkpoint enough?
			if(GetComponentInParent<TileMap>().chunkNumber <= Globals.unlockedCheckpointNumber)
			{
				//let's spawn the fruit
				GameObject fruitToSpawn = EnemyInstancer.instance.getFruitToSpawn();
				
				GameObject fruit = Instantiate(fruitToSpawn);
				Vector3 pos = transform.position;
				pos.y -= 2;
				pos.x -= 1;

				fruit.transform.position = pos;

				CircleCollider2D fruitCol = fruit.GetComponent<CircleCollider2D>();
				fruitCol.radius = 6;

				if(GetComponentInParent<TileMap>().chunkNumber > Globals.unlockedCheckpointNumber)
				{
					fruit.SetActive(false);
				}
			}
		}

		_curState = state.snow;

		//pick a random sprite
		_sr = gameObject.GetComponent<SpriteRenderer>();

		// Range(0,30) yields 0 to 29, so index 2 has a 2/3 chance. Otherwise a second roll gives 0
		// or 4 with total chance 2/9, and 1 or 3 with total chance 1/9.
		int rando = UnityEngine.Random.Range(0,30);
		if(rando < 20)
		{
			_spriteIndex = 2;
		}
		else
		{
			rando = UnityEngine.Random.Range(0,30);
			int randoNegPos = randomPosOrNeg();
			if(rando < 20)
			{
				if(randoNegPos > 0)
				{
					_spriteIndex = 0;
				}
				else
				{
					_spriteIndex = 4;
				}
			}
			else
			{
				if(randoNegPos > 0)
				{
					_spriteIndex = 1;
				}
				else
				{
					_spriteIndex = 3;
				}
			}
		}

		// Sprites 0 and 4 use background sprites 1 and 2; every other sprite uses background 0.
		if(_spriteIndex  == 0)
			_bgSpriteIndex = 1;
		else if(_spriteIndex == 4)
			_bgSpriteIndex = 2;
		else
			_bgSpriteIndex = 0;

		_sr.sprite = sprites[_spriteIndex];
		_bg.GetComponent<SpriteRenderer>().sprite = bgSprites[_bgSpriteIndex];

		_animateTheReset = false;

		//calc box collider
		_bc = gameObject.GetComponent<BoxCollider2D> ();
		// Example: a collider spanning x 0 to 16 gives a detection area from -1 to 17. The edges
		// are computed once here.
		leftEdge = _bc.bounds.min.x - 1;
		rightEdge = _bc.bounds.max.x + 1;
		topEdge = _bc.bounds.max.y + 1;
		btmEdge = _bc.bounds.min.y - 1;
	}
	public int getChunkNumber()
	{
		return GetComponentInParent<TileMap>().chunkNumber;
	}
	int randomPosOrNeg()
	{
		// f lies between 0 and 1 and rounds to 0 or 1, so doubling it and subtracting one returns
		// -1 or 1.
		float f = UnityEngine.Random.Range(0f,10f)*.1f;
		int i = Mathf.RoundToInt(f);

		i += i;
		i--;

		return i;
	}

	public void reset()
	{
		// Restores the solid 16x16 snow collider, the snow sprite drawn at order 10 above the
		// spike's 8, the reveal timer and _triggered, so the tile can be melted again.
		_curState = state.snow;
		resetBoxCollider();
		_sr = gameObject.GetComponent<SpriteRenderer>();
		_sr.sortingOrder = 10;
		_sr.sprite = sprites[_spriteIndex];
		_sr.enabled = true;
		_bc = gameObject.GetComponent<BoxCollider2D>();
		_bg.GetComponent<SpriteRenderer>().enabled = true;
		_timeToReveal = 0.15f;
		gameObject.tag = "Default";
		_triggered = false;
	}

	IEnumerator resetCoolDown()
	{
		yield return new WaitForSeconds(.8f);
		reset();
		// Clearing the flag only after reset lets a later death schedule another reset.
		_animateTheReset = false;
	}
	IEnumerator resetAnim()
	{
		yield return new WaitForSeconds(.5f);
		GameObject anim = Instantiate(resetAnimPF);
		Vector3 pos = transform.position;
		pos.x += 8;
		pos.y -= 9;
		anim.transform.position = pos;
		anim.GetComponent<BasicAnim>().ignoreDeath = true;
	}

	void OnEnable()
	{
		// _playerInstance is set on the first Update, so an enable before that does nothing.
		if(_playerInstance != null)
		{
			if(_playerInstance.dying == true || _playerInstance.respawning)
			{
				//make us appear
				//are we disabled because we uncovered stuff on last go? If so, remake ourselves (because then we should spawn again)
				if(_curState != state.snow && !_animateTheReset)
				{
					StartCoroutine(resetAnim());
					StartCoroutine(resetCoolDown());
					_animateTheReset = true;
					return;
				}
			}
		}
	}

	void OnDisable()
	{
		// _sr is set in Start, so a tile disabled before Start has run skips the reset.
		if(_sr != null)
		{
			reset();
		}
	}
	void Update()
	{
		//track the player
		if(_playerFound == false)
		{
			_playerFound = true;
			_playerInstance = Player.instance;
		}

		if(_playerInstance.dying == true)
		{
			//make us appear
			if(_curState != state.snow && !_animateTheReset)
			{
				StartCoroutine(resetAnim());
				StartCoroutine(resetCoolDown());
				_animateTheReset = true;
			}
		}

		if(_curState != state.snow)
		{
			//check timer
			if(_timeToReveal > 0)
			{
				_timeToReveal -= Time.deltaTime;

				// This branch runs once, because the timer stays at or below zero until reset.
				if(_timeToReveal <= 0)
				{
					//check state
					if(_revealState == state.nothing || _revealState == state.fruit)
					{
						//disable box collider
						gameObject.GetComponent<BoxCollider2D>().enabled = false;
						_sr.enabled = false;
						_bg.GetComponent<SpriteRenderer>().enabled = false;

					}
					else if(_revealState == state.spike)
					{
						//change box collider settings and tag name
						gameObject.tag = "Spike";

						//change sprite
						_sr.sprite = spikeSprites[_revealSpriteIndex];
						_sr.sortingOrder = 8;

						_bg.GetComponent<SpriteRenderer>().enabled = false;
						adjustBoxColliderToSpike();
					}
				}
			}
		}
		else
		{
			//can check for trigger box instead of gigantic boxcollider
			maskBackupDetection();
			
		}
		
	}

	void adjustBoxColliderToSpike()
	{
		BoxCollider2D bc = gameObject.GetComponent<BoxCollider2D>();
    	bc.isTrigger = true;

    	gameObject.layer = LayerMask.NameToLayer("deadly");

    	// snow_tile_8 keeps its collider size; the other spike tiles shrink theirs to 7x7.
    	if (gameObject.name.Contains("snow_tile_8"))
    		return;
    	else
    	{
			Vector2 v2 = bc.size;
			v2.x = 7;
			v2.y = 7;
			bc.size = v2;
		}
	}

	void resetBoxCollider()
	{
		BoxCollider2D bc = gameObject.GetComponent<BoxCollider2D>();
		Vector2 v2 = bc.size;
		v2.x = 16;
		v2.y = 16;
		bc.size = v2;
		bc.isTrigger = false;

    	gameObject.layer = LayerMask.NameToLayer("scenery");

    	bc.enabled = true;
	}

	IEnumerator meltAndReveal(float delay)
	{
		yield return new WaitForSeconds(delay);

		//play melting anim + sound
		GameObject anim = _playerInstance.getSnowAnim();
		Vector3 pos = transform.position;
		pos.x -= 2;
		pos.y += 2;
		anim.transform.position = pos;
		anim.SetActive(true);

		// The reveal countdown in Update starts only once _curState leaves snow, after the delay
		// here.
		_curState = _revealState;

		if(coveredSpike)
		{
			coveredSpike.SetActive(true);
			// Cleared so the spike is shown again only once.
			coveredSpike = null;
		}
	}

	void maskBackupDetection()
	{
		// Makes sure a single contact starts only one melt coroutine.
		if(_triggered)
			return;

		Vector2 cornerLeft = new Vector2(leftEdge, btmEdge);
		Vector2 cornerRight = new Vector2(rightEdge, topEdge);
		Collider2D collider = Physics2D.OverlapArea(cornerLeft, cornerRight, playerMask.value);

		if(collider != null)
		{
			_triggered = true;
			StartCoroutine(meltAndReveal(0.2f));
		}
	}
}
