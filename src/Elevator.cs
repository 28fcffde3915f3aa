/*
 * Carries the player up a path one segment per trip using DOTween moves, and builds a column of
 * scroller tiles the first time Update runs. OnTriggerStay2D flags player contact on each physics
 * step. FixedUpdate treats the step where that contact drops away as the cue to tween to the next
 * segment's height. The Moved callback then advances currentSegment and the path's start time. A
 * player death, or re-enabling the object, tweens it back to its original position over 3 seconds,
 * and resetting blocks repeat resets until Resetted runs or the player stops dying.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Elevator : MonoBehaviour {
	private NewEnemyBase neb;
	public OnPath op;
	protected Vector3 oldPosition;
	private int godelay = 0;
	public bool printing;
	private bool moving;
	private int currentSegment = 0;
	private bool lcoll;
	private bool rcoll;
	public AnimatedElement lights;
	public Sprite[] flash;
	public Sprite[] still;
	bool _lastInContact;
	bool _inContact;
	bool _bgSet;
	/// <summary>
	/// Starts true so that a death already under way on the first physics step does not launch a
	/// reset tween.
	/// </summary>
	bool resetting = true;
	public GameObject ScrollerTopPF;
	public GameObject ScrollerMidPF;
	public GameObject ScrollerBtmPF;
	List<GameObject> _scrollerTiles = new List<GameObject>();

	// Use this for initialization
	void Start () {
		neb = GetComponent<NewEnemyBase> ();
		neb.originalPosition = transform.position;
		_bgSet = false;
	}

	private void OnEnable()
	{
		// neb is only set in Start, so the enable that comes before Start skips the reset; later
		// enables restart from the original position and segment 0.
		if (neb != null)
		{
			resetting = true;
			this.moving = false;
			this.transform.DOKill();
			this.transform.DOMove(neb.originalPosition, 3f, false).OnComplete(Resetted);
			currentSegment = 0;
			if (printing)
			{
				print("reset");
			}
		}
	}
	void Update()
	{
		if(_bgSet)
		{
			return;
		}
		_bgSet = true;
		var list = op.path.getPointList();
		float ymax = 0f;
		float ymin = 0f;
		// Needs at least one path point; both bounds start at the first point's y.
		ymin = ymax = list[0].y;
		for(int i = 0; i < list.Count; i++)
		{
			float yy = list[i].y;
			if(yy > ymax)
			{
				ymax = yy;
			}
			else if (yy < ymin)
			{
				ymin = yy;
			}
		}
		// Shifts the range so the lowest point sits at the elevator's current y; ymax becomes the
		// current y plus the path's height.
		ymax = ymax - ymin + transform.position.y;
		ymin = ymin - ymin + transform.position.y;
		// One 16-unit tile per 16 units of height plus 5 extra, e.g. a height of 80 gives 5 + 5 =
		// 10 tiles.
		int total = Mathf.RoundToInt((ymax - ymin)/16);
		total += 5;
		var newPos = transform.position;
		for(int i = 0; i < total; i++)
		{
			GameObject go = null;
			if(i == 0)
			{
				go = Instantiate(ScrollerTopPF);
			}
			else if(i == total - 1)
			{
				go = Instantiate(ScrollerBtmPF);
			}
			else
			{
				go = Instantiate(ScrollerMidPF);
			}
			// Tile i sits (total - 5 - i) * 16 above the elevator: with 10 tiles the top piece is
			// at +80 and the bottom piece at -64, so the 5 extra tiles reach below it.
			newPos.y = transform.position.y + (total - 5 - i) * 16;
			go.transform.position = newPos;
			_scrollerTiles.Add(go);
		}
	}
	void FixedUpdate () {
		if (godelay > 0) {
			godelay--;
		}
		// The player was touching on the previous step but not now, i.e. has just stepped off.
		if (!_inContact && _lastInContact) {
			if (godelay == 0 && this.moving == false && this.currentSegment < this.op.path.getNumberOfSegments ()) {
				// Target y is the original position plus the current segment's endLength, reached
				// in 1 second.
				this.transform.DOMove (neb.originalPosition + new Vector3 (0f, this.op.path.segments [this.currentSegment].endLength, 0f), 1f, false).OnComplete (Moved);
				this.moving = true;
                lights.init(flash, 15, true);
                lights.cb = new AnimatedElement.Callback(ResetAnim);
                SoundManager.instance.playSoundInRange("elevator_move", transform.position, 0.8f);
            }
            // The 30-step cooldown is set on every step-off, even when no move started.
            godelay = 30;
        }
		// _inContact is cleared after copying, so OnTriggerStay2D must set it again on the next
		// step for the player to count as still on board.
		_lastInContact = _inContact;
		_inContact = false;
		// While idle, the path's timer is held at its start.
		if (op != null && moving == false && op.path != null) {
			op.path.resetStartTime ();
		}
		if (Player.instance.dying && !resetting) {
			resetting = true;
			this.moving = false;

			lights.init(flash, 15, true);
			lights.cb = new AnimatedElement.Callback(ResetAnim);
			this.transform.DOKill();
			this.transform.DOMove(neb.originalPosition, 3f, false).OnComplete(Resetted);
			currentSegment = 0;
			if (this.printing) {
				print ("reset");
			}
		} else if (!Player.instance.dying) {
			resetting = false;
		}
		if (this.printing) {
			print ("time: " + this.op.path.getCurrentTime() + " - a " + this.op.path.getSegment (this.op.path.getCurrentTime ()).a + " - b " + this.op.path.getSegment (this.op.path.getCurrentTime ()).b + " - start " + this.op.path.getSegment (this.op.path.getCurrentTime ()).startLength + " - end" + this.op.path.getSegment (this.op.path.getCurrentTime ()).endLength + " - ");
		}
	}

	void OnTriggerExit2D(Collider2D coll) {
	}

	private void Moved() {
		this.moving = false;
        lights.init(still, 15, false);
        this.currentSegment++;
		// Advances the path's start time by the endLength of the segment at its current time,
		// keeping the path in step with the finished move.
		this.op.path.addToStartTime (this.op.path.getSegment (this.op.path.getCurrentTime ()).endLength);
	}

	private void Resetted() {
        lights.init(still, 15, false);
        resetting = false;
		this.op.path.resetStartTime ();
	}

    private void ResetAnim()
    {
        lights.init(still, 15, false);
    }

	void OnTriggerStay2D(Collider2D coll) {
		if (coll.tag == "Player") {
			_inContact = true;
		}
	}

	void OnTriggerEnter2D( Collider2D coll ) { 
	}
	void OnDestroy()
	{
		// The tiles are separate instantiated objects, so they are destroyed here along with the
		// elevator.
		for(int i = _scrollerTiles.Count - 1; i >= 0; i--)
		{
			GameObject.Destroy(_scrollerTiles[i]);
		}
		_scrollerTiles.Clear();
	}
}
