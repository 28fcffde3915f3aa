/*
 * Moves one arm of a cross expander out along dir until the next collider in detectionMask, holds
 * it there, then pulls it back, using 0.8s DOTween moves. Each state picks its own sprite array,
 * played at 15 fps, and sets the tag: idle and reach are "Spike", and stuck makes the collider
 * solid. Body tiles are spawned as separate objects along the path; bodyTileManager activates as
 * many as the current extension needs. Movement and animation run only between showAllElements and
 * hideAllElements.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CrossExpanderArm : MonoBehaviour {

	public enum EelState {reach, stuck, retract, idle};
	private EelState _state;

	public Sprite[] reachSprites;
	public Sprite[] stuckSprites;
	public Sprite[] retractSprites;
	public Sprite[] idleSprites;

	private Sprite[] _curSprites;
	private float _t;
	private int fps = 15;
	private float _fGap;
	private int _spriteIndex;

	private SpriteRenderer _sr;

	public bool groupA;
	public bool groupB;

	public Vector2 dir;
	private bool _expanded;
	private bool _atGoal;
	public Vector3 _inLocPos;
	public Vector3 _outLocPos;
	private Vector3 _curPos;
	private Vector3 _startPos;
	private Vector3 _targetPos;
	private float _adjustX;
	private float _adjustY;
	private Vector2 _vels;

	public GameObject armBodyTilePF;
	public GameObject armBodyTile2PF;
    float _speed = 4f;
	private List<GameObject> _armTiles = new List<GameObject>();
	private float _curLength;
	private float _tileSize = 16;
	private int _numTiles;

	public LayerMask detectionMask;
	private bool _movementAvail;


	void Awake () {
		_sr = gameObject.GetComponent<SpriteRenderer> ();
		// Setting retract first means updateState(idle) is not skipped by its same-state check, so
		// the idle sprites and tag are applied. _inLocPos records the retracted position.
		_state = EelState.retract;
		updateState (EelState.idle);
		_inLocPos = transform.localPosition;

		_adjustX = dir.x * 16;
		_adjustY = dir.y * 16;

		fps = 15;
		_fGap = 1.0f / fps;
		_t = _fGap;
		_spriteIndex = 0;
		_atGoal = true;
	}

	private void updateState (EelState newState) {
		if (newState == _state) {
			return;
		}

		// Leaving stuck turns the collider back into a trigger; entering stuck below makes it
		// solid.
		if (_state == EelState.stuck) {
			gameObject.GetComponent<BoxCollider2D> ().isTrigger = true;
		}

		_state = newState;
		gameObject.tag = "Default";

		if (_state == EelState.idle) {
			_curSprites = idleSprites;
			gameObject.tag = "Spike";
		} else if (_state == EelState.reach) {
			_curSprites = reachSprites;
			gameObject.tag = "Spike";
		} else if (_state == EelState.retract) {
			_curSprites = retractSprites;
		} else if (_state == EelState.stuck) {
			_curSprites = stuckSprites;
			gameObject.GetComponent<BoxCollider2D> ().isTrigger = false;
		}

		_spriteIndex = 0;
		// Each state's sprite array needs at least one element for this index.
		_sr.sprite = _curSprites [_spriteIndex];
		_t = _fGap;
	}


	void FixedUpdate () {
		if (!_movementAvail) {
			return;
		}
		if (!_atGoal) {
			detectWhistTweening ();
		}
		bodyTileManager ();
	}

	void Update () {
		if (!_movementAvail) {
			return;
		}
		displayManager ();
	}

	private void displayManager () {
		//debug for no sprites
		if (_curSprites.Length <= 1) {
			return;
		}

		bool _eelUpdate = false;
		_t -= Time.deltaTime;

		// Catches up on missed frames: with a gap of about 0.067s and _t at 0.067, a 0.15s frame
		// advances two sprites and leaves _t at about 0.05.
		while (_t <= 0) {
			_t += _fGap;
			_spriteIndex++;
			_eelUpdate = true;
		}

		if (_eelUpdate) {
			if (_spriteIndex >= _curSprites.Length) {
				// Reach holds on its last frame instead of looping; other states wrap to the first
				// frame.
				if (_state == EelState.reach) {
					_spriteIndex = _curSprites.Length - 1;
					_eelUpdate = false;
				} else {
					_spriteIndex = 0;
				}
			}
			_sr.sprite = _curSprites [_spriteIndex];
		}
	}

	/// <summary>
	/// Arms with groupA expand when outA is true and contract otherwise; other arms do the reverse,
	/// so the two groups alternate.
	/// </summary>
	public void triggerMove (bool outA) {
		if (groupA) {
			if (outA) {
				expand ();
			} else {
				contract ();
			}
		} else {
			if (outA) {
				contract ();
			} else {
				expand ();
			}
		}
	}

	public void positionHeadStart (bool outA) {
		if (groupA) {
			if (outA) {
				expand ();
			} else {
				contract ();
			}
		} else {
			if (outA) {
				contract ();
			} else {
				expand ();
			}
		}
	}

	public bool expandAvail () {
		_adjustX = dir.x * 16;
		_adjustY = dir.y * 16;
		Vector3 pos_check = gameObject.transform.position;
		pos_check.x += _adjustX;
		pos_check.y += _adjustY;
		// The ray starts 16 units ahead of the arm along dir and reaches up to 320. A wall closer
		// than 4 disables the arm and reports it unavailable.
		RaycastHit2D hit = Physics2D.Raycast (pos_check, dir, 320, detectionMask);
		if (hit.collider != null) {
			if (hit.distance < 4) {
				gameObject.SetActive (false);
				_movementAvail = false;
				return false;
			}
			_outLocPos = _inLocPos;
			// For an axis-aligned dir, _adjustX * dir.x is 16, so the goal is hit.distance + 16
			// beyond the rest position: with dir (1,0) and a hit at 100, _outLocPos.x is
			// _inLocPos.x + 116.
			_outLocPos.x += dir.x * (hit.distance + _adjustX * dir.x);
			_outLocPos.y += dir.y * (hit.distance + _adjustY * dir.y);
		} else {
			Debug.Log ("expand avail fail!!!");
		}
		return true;
	}

	private void expand () {
		_adjustX = dir.x * 16;
		_adjustY = dir.y * 16;
		Vector3 pos_check = gameObject.transform.position;
		pos_check.x += _adjustX;
		pos_check.y += _adjustY;
		RaycastHit2D hit = Physics2D.Raycast (pos_check, dir, 320, detectionMask);
		if (hit.collider != null) {
			// Tiles are rebuilt only when the gap is longer than the current tiles cover: three
			// tiles cover 48, so a hit at 60 rebuilds them.
			if (hit.distance > _armTiles.Count * 16) {
				setUpBodyTiles (true);
			}
			_outLocPos = _inLocPos;
			_outLocPos.x += dir.x * (hit.distance + _adjustX * dir.x);
			_outLocPos.y += dir.y * (hit.distance + _adjustY * dir.y);
		} else {
			Debug.Log ("BUG :: cross expander arm cannot raycast to a physical object?");
		}

		Sequence expandSequence = DOTween.Sequence ();
		float time = Mathf.Round (hit.distance / 16) * _speed / 20;
		// A dir with zero x moves along local Y, otherwise along local X; either way the tween
		// takes 0.8s and enters stuck when it finishes.
		if (dir.x == 0) {
			expandSequence.Append (transform.DOLocalMoveY (_outLocPos.y, 0.8f).SetEase (Ease.InSine, 1.5f, 0.2f));
		} else {
			expandSequence.Append (transform.DOLocalMoveX (_outLocPos.x, 0.8f).SetEase (Ease.InSine, 1.5f, 0.2f));
		}
		expandSequence.OnComplete (expandComplete);

		updateState (EelState.reach);
		_expanded = true;
		_atGoal = false;
	}

	private void contract () {
		Sequence expandSequence = DOTween.Sequence ();
		if (dir.x == 0) {
			expandSequence.Append (transform.DOLocalMoveY (_inLocPos.y, 0.8f).SetEase (Ease.InSine, 1.5f, 0.2f));
		} else {
			expandSequence.Append (transform.DOLocalMoveX (_inLocPos.x, 0.8f).SetEase (Ease.InSine, 1.5f, 0.2f));
		}
		expandSequence.OnComplete (contractComplete);

		updateState (EelState.retract);
		_expanded = false;
		_atGoal = false;
	}

	private void contractComplete () {
		updateState (EelState.idle);
		_curPos = transform.localPosition;
		_atGoal = true;
	}

	private void expandComplete () {
		updateState (EelState.stuck);
		_curPos = transform.localPosition;
		_atGoal = true;
	}

	private void detectWhistTweening () {
		// A detectionMask collider within radius 4 of the last recorded position ends the check
		// for this move and clears the Spike tag.
		Collider2D col = Physics2D.OverlapCircle (RalnozoUtils.Vector3to2 (_curPos), 4, detectionMask);
		if (col != null) {
			_atGoal = true;
			gameObject.tag = "Default";
		}
	}

	private void bodyTileManager () {
		_curPos = transform.localPosition;
		int prevNum = _numTiles;
		_curLength = Vector3.Distance (_curPos, _inLocPos);
		// Expanded arms get 8 extra units so the last tile reaches the head: at distance 40,
		// expanded gives ceil(48/16) = 3 tiles, and retracting gives ceil(2.5) = 3.
		_curLength = _expanded ? _curLength + 8 : _curLength;
		_numTiles = Mathf.CeilToInt (_curLength / _tileSize);

		if (prevNum != _numTiles) {
			for (int i = 0; i < _armTiles.Count; i++) {
				if (i < _numTiles) {
					_armTiles [i].SetActive (true);
				} else {
					_armTiles [i].SetActive (false);
				}
			}
		}

	}

	private void setUpBodyTiles (bool clearOld = false) {
		if (clearOld) {
			for (int i = _armTiles.Count - 1; i >= 0; i--) {
				Destroy (_armTiles [i]);
			}
			_armTiles.Clear ();
		}
		// Without clearOld, existing tiles are kept, so showAllElements builds them only once.
		if (_armTiles.Count > 0) {
			return;
		}

		//set up length, calculate max by adjusting 
		_outLocPos = _inLocPos;
		_adjustX = dir.x * 16;
		_adjustY = dir.y * 16;
		Vector3 pos_check = gameObject.transform.position;
		pos_check.x += _adjustX;
		pos_check.y += _adjustY;
		RaycastHit2D hit = Physics2D.Raycast (pos_check, dir, 320, detectionMask);
		if (hit.collider != null) {
			_outLocPos = _inLocPos;
			_outLocPos.x += dir.x * (hit.distance + _adjustX * dir.x);
			_outLocPos.y += dir.y * (hit.distance + _adjustY * dir.y);
		}
		float dist = Vector3.Distance (_inLocPos, _outLocPos);
		int numBodyTiles = Mathf.CeilToInt (dist / _tileSize);

		//calculate position: parent object local to world
		_startPos = transform.position;
		for (int i = 0; i < numBodyTiles; i++) {
			Vector3 tilePos = _startPos;
			// Tiles start 8 units behind the arm's world position and step 16 along dir,
			// alternating the two prefabs. A 116-unit reach gives ceil(7.25) = 8 tiles.
			tilePos.x -= dir.x * 8;
			tilePos.y -= dir.y * 8;
			tilePos.x += i * _tileSize * dir.x;
			tilePos.y += i * _tileSize * dir.y;

			GameObject newTile = (i % 2 == 0) ? Instantiate (armBodyTilePF) : Instantiate (armBodyTile2PF);
			newTile.SetActive (false);
			newTile.transform.position = tilePos;
			_armTiles.Add (newTile);
		}
	}

	/// <summary>
	/// Tiles are instantiated without a parent, so they have to be destroyed here.
	/// </summary>
	void OnDestroy () {
		for (int i = _armTiles.Count - 1; i >= 0; i--) {
			Destroy (_armTiles [i]);
		}
	}

	public void hideAllElements () {
		_movementAvail = false;
		for (int i = _armTiles.Count - 1; i >= 0; i--) {
			_armTiles [i].GetComponent<SpriteRenderer> ().enabled = false;
		}
	}

	public void showAllElements () {
		setUpBodyTiles ();
		_movementAvail = true;
		for (int i = _armTiles.Count-1; i >= 0; i--) {
			_armTiles [i].GetComponent<SpriteRenderer> ().enabled = true;
		}
	}
}
