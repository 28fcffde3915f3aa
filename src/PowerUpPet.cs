using UnityEngine;
using System;

/// <summary>
/// Pet that follows the player, then flies to the nearest enemy or fruit in range and bites it;
/// movement is driven from FixedUpdate by writing _curPos to the transform each step.
/// </summary>
public class PowerUpPet : MonoBehaviour
{
	[SerializeField] public Sprite[] BiteSprites;
	[SerializeField] public Sprite[] FlySprites;						//array to animate
	[SerializeField] public Sprite[] WalkSprites;						//array to animate
	public enum State {bite, fly, walk};
	private Sprite[] _curSprites;
 	private SpriteRenderer _sr;
	private int _index;									//index to array
	private float _fGap;
	private float _t;
	private Player _player;
	private State _state;
	private bool _changedState;

	private Vector3 _curPos = Vector3.zero;
	private Vector3 _targetPos = Vector3.zero;

	public LayerMask detectionMask;
	public LayerMask fruitMask;

	private bool _hasTarget = false;
	private bool _hasFruitTarget = false;
	private Transform _targetObjT;
	private Vector2 _dir = Vector2.up;
	private float _ang;
	private float _temp;

	/// <summary>
	/// Radius of the overlap search, in world units; also the starting "nearest" distance, so
	/// anything farther is never picked.
	/// </summary>
	private float _detectionRadius = 160f;
	private float _enemyLerp = 0f;
	private float _accelLerp = 0f;
	private float _playerRange = 256f;

	public int fps = 15;
	private float _bobY = 0f;
	private int _bobDir = 1;
	private float _lastPlayerY;

	// new method movement variables
	private bool _matchingPlayerY = false;
	/// <summary>
	/// Targets lower than this relative to the player are skipped, so the pet does not chase things
	/// far below the screen.
	/// </summary>
	private float yBelowMax = -160f;
	private float _cooldown = 0f;
	private Vector2 _vels = Vector2.zero;
	private float accelX = 400f;
	private float accelY = 400f;
	private float maxVelX = 100f;
	private float maxVelY = 200f;

	public GameObject dissapearAnimPF;

	// Use this for initialization
	void Start ()
	{
	_sr = gameObject.GetComponent<SpriteRenderer>();
	_index = 0;									//set to 0
	// Seconds per animation frame; at 15 fps this is about 0.0667.
	_fGap = 1f/fps;								//1 second / number of frames / second
	_t = 0;
	// Start keeps _state at its default bite value, so walk is a real change and _curSprites gets
	// assigned before the next line reads it.
	setState(State.walk, true);
	_sr.sprite = _curSprites[_index];			//set display to first sprite
	_curPos = transform.position;
	_changedState = true;
	_bobY = 0f;
	}

	void OnEnable()
	{
		_player = Player.instance;
	}
	
	public void setup() {
		setState(State.walk, true);
		_curPos = transform.position;
	}

	private void setState(State newState, bool forceFirstFrame = true)
	{
		// Returning early keeps the current frame index when the same state is requested again
		// every step.
		if (_state == newState)
			return;

		_state = newState;

		if (_state == State.bite) {
			_curSprites = BiteSprites;
			_enemyLerp = 0f;
		} else if (_state == State.fly) {
			_curSprites = FlySprites;
		} else if (_state == State.walk) {
			_curSprites = WalkSprites;
		}

		_index = 0;
		// When true, the next frameManager call only shows frame 0 without advancing time, so a
		// new state never skips its first sprite.
		_changedState = forceFirstFrame;
	}

	private void frameManager()
	{
	if (_changedState) {
		_changedState = false;
		_sr.sprite = _curSprites[_index];
		return;
	}

	bool changed = false;
	
	_t -= Time.fixedDeltaTime;					//subtract time between updates
	// Advances several frames in one step if more than one gap has elapsed, keeping playback at
	// fps regardless of step length.
	while(_t < 0)								//catchup loop
		{
		_t += _fGap;							//add the gap
		_index++;								//increase index
		changed = true;
		}
	
	//wrap the index
	if (changed) {

		if (_state == State.bite) {
			// play bite sound
			if (_index == 1) {
				float pitchRange = UnityEngine.Random.value * 0.4f - 0.2f;
				SoundManager.instance.playSound("chomp", 1f + pitchRange, 0.8f, false, 1f, 128);
			}

			// bite your food!
			if (_index == 3) {
				biteObject();
				_vels.y = 0f;
				_vels.x = 0f;
			}
		}

		// Finishing the bite cycle drops the target and switches to fly without forcing frame 0
		// display.
		if (_index >= _curSprites.Length) {
			_index = 0;
			if (_state == State.bite) {
				_hasTarget = false;
				setState(State.fly, false);
			}
		}
		
		// update sprite
		_sr.sprite = _curSprites[_index];
	}
	}

	/// <summary>
	/// Starts a bite only when within 10 units of the target and, for enemies, only while it is
	/// alive and pet-killable.
	/// </summary>
	private void biteManager()
	{
		float dist = Vector3.Distance(transform.position, _targetPos);
		EnemyBase enemy = _targetObjT.gameObject.GetComponent<EnemyBase>();
		if (enemy != null) {
			if (!enemy.dead && enemy.petKillable && dist < 10f) {
				_enemyLerp = 0f;
				setState(State.bite);
			}
		} else {
			NewEnemyBase enemy2 = _targetObjT.gameObject.GetComponent<NewEnemyBase>();
			if (enemy2 != null) {
				if (!enemy2.dead && enemy2.petKillable && dist < 10f) {
					_enemyLerp = 0f;
					setState(State.bite);
				}
			} else {
				Fruit fruit = _targetObjT.gameObject.GetComponent<Fruit>();
				if (fruit != null) {
					if (dist < 10f) {
						setState(State.bite);
					}
				} else {
					FruitOnPath fop = _targetObjT.gameObject.GetComponent<FruitOnPath>();
					if (fop != null) {
						if (dist < 10f) {
							setState(State.bite);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies the bite effect: enemies get their pet hit, gems add 1 to the fruit counts and large
	/// gems add 5.
	/// </summary>
	private void biteObject()
	{
		EnemyBase enemy = _targetObjT.gameObject.GetComponent<EnemyBase>();
		if (enemy != null) {
			if (!enemy.dead && enemy.petKillable) {

				if (enemy.exploding) {
					enemy.powerUpContact();
				} else if (enemy.stompable && !enemy.dead) {
					enemy.powerUpContact();
				}
				_enemyLerp = 0f;
			}

		} else {
			NewEnemyBase enemy2 = _targetObjT.gameObject.GetComponent<NewEnemyBase>();
			if (enemy2 != null) {
				if (!enemy2.dead && enemy2.petKillable) {

					// Only the first matching enemy type is hit; each branch returns after its
					// call.
					CandleSoldier enemy3 = _targetObjT.gameObject.GetComponent<CandleSoldier>();
					if (enemy3 != null) {
						enemy3.petAttack();
						return;
					}

					FruitBat enemy4 = _targetObjT.gameObject.GetComponent<FruitBat>();
					if (enemy4 != null) {
						enemy4.petAttack();
						return;
					}

					FruitMimic enemy5 = _targetObjT.gameObject.GetComponent<FruitMimic>();
					if (enemy5 != null) {
						enemy5.petAttack();
						return;
					}

					ValentinesBlob enemy6 = _targetObjT.gameObject.GetComponent<ValentinesBlob>();
					if (enemy6 != null) {
						enemy6.petAttack();
						return;
					}

					Cupid enemy7 = _targetObjT.gameObject.GetComponent<Cupid>();
					if (enemy7 != null) {
						enemy7.petAttack();
						return;
					}

					HornedJumper enemy8 = _targetObjT.gameObject.GetComponent<HornedJumper>();
					if (enemy8 != null) {
						enemy8.petAttack();
						return;
					}

					WoolyTrunky enemy9 = _targetObjT.gameObject.GetComponent<WoolyTrunky>();
					if (enemy9 != null) {
						enemy9.petAttack();
						return;
					}

					BigWoolyTrunky enemy10 = _targetObjT.gameObject.GetComponent<BigWoolyTrunky>();
					if (enemy10 != null) {
						enemy10.petAttack();
						return;
					}

					Worm enemy11 = _targetObjT.gameObject.GetComponent<Worm>();
					if (enemy11 != null) {
						enemy11.petAttack();
						return;
					}

					GiantCrabBullet enemy12 = _targetObjT.gameObject.GetComponent<GiantCrabBullet>();
					if (enemy12 != null) {
						enemy12.petAttack();
						return;
					}
				}

			} else {
				Fruit fruit = _targetObjT.gameObject.GetComponent<Fruit>();
				if (fruit != null) {
					if (_targetObjT.gameObject.tag == "Gem") {
						SoundManager.instance.playSound("fruit_collect", UnityEngine.Random.Range(-0.3f, 0.3f), 1f, false, 1f, 128);
						_player.LastFruitID = fruit.fruitID;
						_player.FruitCount += 1;
						_player.fruitsPickedUp++;
						_player.addBubblePop(_targetObjT.gameObject);

					} else if (_targetObjT.gameObject.tag == "LargeGem") {
						SoundManager.instance.playSound("fruit_collect_big", 0.8f, false, 1f);
						if (_targetObjT.gameObject.GetComponent<FruitOnPath>() != null) {
							_player.LastFruitID = _targetObjT.gameObject.GetComponent<FruitOnPath>().fruitID;
						}
						_player.FruitCount += 5;
						_player.fruitsPickedUp += 5;
						_player.addBubblePop(_targetObjT.gameObject);
					}
				} else {
					FruitOnPath fop = _targetObjT.gameObject.GetComponent<FruitOnPath>();
					if (fop != null) {
						SoundManager.instance.playSound("fruit_collect", UnityEngine.Random.Range(-0.3f, 0.3f), 1f, false, 1f, 128);
						_player.LastFruitID = fop.fruitID;
						if (_targetObjT.gameObject.tag == "Gem") {
							_player.FruitCount += 1;
							Player.instance.fruitsPickedUp += 1;
						} else {
							_player.FruitCount += 5;
							Player.instance.fruitsPickedUp += 5;
						}
						_player.addBubblePop(_targetObjT.gameObject);
					}
				}

			}
		}
	}

	void FixedUpdate ()
	{

	// With no target the pet follows the player and searches again only once the cooldown set on
	// reaching the player's height has run out.
	if (!_hasTarget) {
		_enemyLerp = 0f;
		followPlayerMovement();

		// this adds a "cooldown" sooo the pet doesn't oscillate between behaviors
		if (_cooldown > 0) {
			_cooldown -= Time.deltaTime;
		} else {
			detectionManager();
		}

	} else {
		// there is an issue with a pet already headed towards an object and then that
		// object gets deleted, we need to check for this to reset the pet
		if (_state != State.bite) {
			// Skipped while biting so the bite animation can finish even if the target is switched
			// off meanwhile.
			if (_targetObjT == null || _targetObjT.gameObject.activeSelf == false) {
				setState(State.walk, true);
				_hasTarget = false;
			}
		}

		moveTowardTargetObj();
		// recheck if we have a target (pet could have become dormant) after following it
		if (_hasTarget) {
			biteManager();
		}
	}

	// The transform is written only here, so every movement method works on _curPos.
	transform.position = _curPos;
	displayManager();

	if (_player.dying) {
		removeMe();
	}

	}

	private void moveTowardTargetObj() {

		if (_targetObjT == null) {
			_hasTarget = false;
			return;
		}

		_targetPos = _targetObjT.position;
		if (_hasFruitTarget) {
			// hack, offset it so it faces the right way (partially over the fruit)
			_targetPos.x += 8f;
		} else {
			// offset it by half the image size (foot position)
			if (_targetObjT.gameObject.GetComponent<SpriteRenderer>() != null) {
				Sprite sps = _targetObjT.gameObject.GetComponent<SpriteRenderer>().sprite;
				if (sps != null) {
					_targetPos.y += sps.bounds.center.y;
				}
			}
		}

		// Velocity decays by 10% per step while chasing and snaps to 0 below 0.1, so the follow
		// movement resumes without leftover speed.
		_vels.x *= 0.9f;
		_vels.y *= 0.9f;
		if (Mathf.Abs(_vels.x) < 0.1f) {
			_vels.x = 0f;
		}
		if (Mathf.Abs(_vels.y) < 0.1f) {
			_vels.y = 0f;
		}

		_accelLerp = 0f;

		// move our character towards it
		_enemyLerp += 0.01f;
		if (_enemyLerp > 1) {
			_enemyLerp = 1f;
		}

		_curPos.x = _targetPos.x * _enemyLerp + _curPos.x * (1 - _enemyLerp);
		_curPos.y = _targetPos.y * _enemyLerp + _curPos.y * (1 - _enemyLerp);
	}

	private void displayManager()
	{
		Vector3 scale = transform.localScale;
		float x = scale.x;
		if (_hasTarget) {
			if (_targetPos.x > _curPos.x) {
				scale.x = 1;
			} else if (_targetPos.x < _curPos.x) {
				scale.x = -1;
			}
			
			if (_state != State.bite)
				setState(State.fly, true);


		} else {
			// Uses a 20-unit velocity dead zone so small jitters do not flip the sprite back and
			// forth.
			if (_vels.x > 20f) {
				scale.x = 1;
			} else if (_vels.x < -20f) {
				scale.x = -1;
			}

			if (_matchingPlayerY && Player.instance.bottomColliding) {
				setState(State.walk, true);
			} else {
				setState(State.fly, true);
			}
		}

		// Writing localScale only on change avoids needless transform updates.
		if (x != scale.x)
			transform.localScale = scale;

		frameManager();
	}

	public void removeMe()
	{
		GameObject go = (GameObject) Instantiate(dissapearAnimPF);
		Vector3 vtmp = gameObject.transform.position;
		// Shifts the disappear effect 16 units down from the pet's position.
		vtmp.y -= 16f;
		go.transform.position = vtmp;
		Destroy(gameObject);
	}

	private void followPlayerMovement() {

		// our position to the player
		// accelerate our move toward player

		float fdt = Time.fixedDeltaTime;
		// Aims 4 units above the player's position.
		_lastPlayerY = (_player.transform.position.y + 4f);
		float diffY = _lastPlayerY - _curPos.y;

		// player moved too fast vertically? (rising/falling) reset matchingPlayerY so he
		// starts moving toward her at a faster speed
		if (Mathf.Abs(diffY) > 16f) {
			_matchingPlayerY = false;
		}

		if (_matchingPlayerY) {
			// just bob
			if (_bobY > 1f && _bobDir > 0) {
				_bobDir = -1;
			} else if (_bobY < -1f && _bobDir < 0) {
				_bobDir = 1;
			}

			_bobY += 0.2f * _bobDir;
			_targetPos.y = _curPos.y + _vels.y + _bobY;
		} else {
			// careful with the Player.cs checks O:)
			if (Mathf.Abs(diffY) < 16f) {
				// Within 3 units the pet snaps to the player's height and waits 0.5 s before
				// searching for targets.
				if (Mathf.Abs(diffY) < 3f) {
					// when we get close enough, just match his y axis O:)
					_vels.y = 0;
					_targetPos.y = _curPos.y = _lastPlayerY;
					_matchingPlayerY = true;
					_bobY = 0;
					_bobDir = 1;
					_cooldown = 0.5f;
				} else {
					// try to match his position before far away from him
					_vels.y += diffY;
				}

			} else if (_lastPlayerY > _curPos.y) {
				// we are below the player, head up
				_vels.y += accelY * fdt;
				if (_vels.y > maxVelY) {
					_vels.y = maxVelY;
				}
			} else {
				// we are above the player, head down
				_vels.y -= accelY * fdt;
				if (_vels.y < -maxVelY) {
					_vels.y = -maxVelY;
				}
			}
			_targetPos.y = _curPos.y + _vels.y * fdt;
		}

		// update our x position to follow player
		if (_player.CurrentHorizontalVel > 1f) {
			_dir.x = -16f;
		} else if (_player.CurrentHorizontalVel < -1f) {
			_dir.x = 16f;
		}
		float targetX = _player.transform.position.x + _dir.x;
		float status = accelX * fdt;
		if (targetX > _curPos.x) {
			// go right (off screen behind the player slightly)
			_vels.x += status;
			// When moving the wrong way, acceleration is applied twice so the pet turns around
			// faster.
			if (_vels.x < 0) {
				_vels.x += status;
			}
			if (_vels.x > maxVelX) {
				_vels.x = maxVelX;
			}
		} else if (targetX < _curPos.x) {
			// go left
			_vels.x -= status;
			if (_vels.x > 0) {
				_vels.x -= status;
			}
			if (_vels.x < -maxVelX) {
				_vels.x = -maxVelX;
			}
		} else {
			// slow it down
			_vels.x *= 0.8f;
		}
		_targetPos.x = _curPos.x + _vels.x * fdt;

		// set curPos
		_curPos.x = _targetPos.x;
		_curPos.y = _targetPos.y;
	}

	private void altPetFollowMovement() {
		if (_player.CurrentHorizontalVel > 0) {
			_dir.x = -16f;
		} else {
			_dir.x = 16f;
		}
		
		// move our character to behind the player and very close (float off ground so as to not touch enemies)
		_targetPos = _player.transform.position;
		_targetPos.x += _dir.x;
		_targetPos.y += 2f;
	}

	private Vector2 vectorFromAngle(float angle, float dist) {
		float ox = Mathf.Cos(degreesToRads(angle)) * dist;
		float oy = Mathf.Sin(degreesToRads(angle)) * dist;
		return new Vector2(ox, oy);
	}

	private float degreesToRads(float degrees) {
		// For example, 90 degrees gives PI/2.
		return degrees / 180 * Mathf.PI;
	}

	private void cloudFollowMovement() {
		if (_temp > 16f) {
			_dir.y = -1f;
		} else if (_temp < -16f) {
			_dir.y = 1f;
		}
		
		_temp += _dir.y;
		
		// move our character above the player and bob up and down
		_targetPos = _player.transform.position;
		_targetPos.y += 40f;
		_targetPos.y += _temp;
	}

	private void detectionManager()
	{
		_hasTarget = false;
		// Starting at the radius means only targets strictly inside it can win.
		float distToNearestItem = _detectionRadius;

		// detect enemies w/ collider
		Collider2D[] enemyColliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), _detectionRadius, detectionMask);
		if (enemyColliders != null)
		if (enemyColliders.Length > 0)
		foreach (Collider2D c in enemyColliders){
			EnemyBase enemy = c.gameObject.GetComponent<EnemyBase>();
			NewEnemyBase enemy2 = c.gameObject.GetComponent<NewEnemyBase>();

			float diffY = c.gameObject.transform.position.y - _player.transform.position.y;

			// make sure this level isn't too far in the y float it off the screen, never reaches it)
			if (Mathf.Abs(diffY) < _playerRange && diffY > yBelowMax) {
				if ((enemy != null && !enemy.dead && enemy.petKillable) ||
					(enemy2 != null && !enemy2.dead && enemy2.petKillable)) {

					// make sure we can reach it
					float tempDist = Vector3.Distance(transform.position, c.gameObject.transform.position);
					if (tempDist < distToNearestItem) {
						distToNearestItem = tempDist;
						_targetObjT = c.gameObject.transform;
						_targetPos = c.gameObject.transform.position;
						_hasTarget = true;

					}
				}
			}
		}

		// fruit only wins if it is closer than the nearest enemy
		detectFruit(distToNearestItem);
	}

	private void detectFruit(float nearestDist = 128f) {
		_hasFruitTarget = false;

		// detect gems & fruit w/ colliders
		Collider2D[] enemyColliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), _detectionRadius, fruitMask);
		if (enemyColliders != null)
		if (enemyColliders.Length > 0)
		foreach (Collider2D c in enemyColliders){
			// skip unwanted levels
			float diffY = c.gameObject.transform.position.y - _player.transform.position.y;
			// Fruit has no lower limit on its height relative to the player, unlike enemies.
			if (Mathf.Abs(diffY) >= _playerRange)
				continue;

			float tempDist = Vector3.Distance(transform.position, c.gameObject.transform.position);
			Fruit thisFruit = c.gameObject.GetComponent<Fruit>();
			if (thisFruit != null) {
				// make sure we can reach it
				if (tempDist < nearestDist) {
					nearestDist = tempDist;
					_targetObjT = c.gameObject.transform;
					_targetPos = c.gameObject.transform.position;
					_hasTarget = true;
					_hasFruitTarget = true;
				}
			} else {
				FruitOnPath thisFruitOnPath = c.gameObject.GetComponent<FruitOnPath>();
				if (thisFruitOnPath != null) {
					// make sure we can reach it
					if (tempDist < nearestDist) {
						nearestDist = tempDist;
						_targetObjT = c.gameObject.transform;
						_targetPos = c.gameObject.transform.position;
						_hasTarget = true;
						_hasFruitTarget = true;
					}
				}
			}

		}
	}
}
