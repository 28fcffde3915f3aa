/*
 * Drives a flipper's rotation from mouse input and cycles it through three states. In norm, a
 * fresh left-button press while the player is within range and not dying starts a flip. The flip
 * turns the rigidbody away from rotAdjust until it is more than 60 degrees off, then reset turns
 * it back until it is within 5 degrees and snaps it into place. Norm uses the box collider on the
 * "scenery" layer, while flip uses the circle collider on "Default".
 */
using System;
using UnityEngine;

public class FlipperOld : MonoBehaviour
{
	private BoxCollider2D _b2d;

	private CircleCollider2D _c2d;

	private Rigidbody2D _rb2d;

	private float _returnVel = 200f;

	private float _flipVel = 1000f;

	private float flipVel;

	private bool _inContact;

	private bool _oldMouseButton;

	private Vector3 _eu;

	[Header("Flipper Settings")]
	public Vector2 dir = new Vector2(1f, 1f);

	[Range(0f, 270f)]
	public float rotAdjust;

	public Transform targetTransform;

	private FlipperOld.State _state;

	private void Start()
	{
		if (targetTransform == null)
		{
			Debug.Log("NAME: " + gameObject.name);
		}
		this._eu = this.targetTransform.eulerAngles;
		this._state = FlipperOld.State.norm;
		// The rest angle is rotAdjust, whatever the starting z was.
		this._eu.z = this.rotAdjust;
		this.targetTransform.eulerAngles = this._eu;
		this._c2d = base.gameObject.GetComponentInChildren<CircleCollider2D>();
		this._b2d = base.gameObject.GetComponentInChildren<BoxCollider2D>();
		this._rb2d = base.gameObject.GetComponentInChildren<Rigidbody2D>();
	}

	private void Update()
	{
		bool flag = false;
		// Range is the camera's orthographicSize, which is half the visible height in world units.
		if (this.inRange(Player.instance.transform.position))
		{
			flag = true;
		}
		if (this._state == FlipperOld.State.norm && flag && !Player.instance.dying)
		{
			this.playerControl();
		}
		this._inContact = false;
		this.rotateManager();
	}

	private void rotateManager()
	{
		this._eu = this.targetTransform.eulerAngles;
		if (this._state == FlipperOld.State.flip)
		{
			// With dir.x = 1 and a 0.016 s frame, this adds 16 degrees, so the 60-degree limit is
			// passed on about the fourth frame.
			this._eu.z += this.dir.x * this._flipVel * Time.smoothDeltaTime;
			if (Mathf.Abs(this._eu.z - this.rotAdjust) > 60f)
			{
				this.updateState(FlipperOld.State.reset);
			}
			this.targetTransform.gameObject.layer = LayerMask.NameToLayer("Default");
			this._c2d.enabled = true;
			this._b2d.enabled = false;
		}
		else if (this._state == FlipperOld.State.reset)
		{
			// This returns at 200 degrees per second, or 3.2 degrees per 0.016 s frame.
			this._eu.z -= this.dir.x * this._returnVel * Time.smoothDeltaTime;
			if (Mathf.Abs(this._eu.z - this.rotAdjust) < 5f)
			{
				this._eu.z = this.rotAdjust;
				this.updateState(FlipperOld.State.norm);
			}
		}
		else if (this._state == FlipperOld.State.norm)
		{
			this.targetTransform.gameObject.layer = LayerMask.NameToLayer("scenery");
			this._c2d.enabled = false;
			this._b2d.enabled = true;
			// Returning early means norm never calls MoveRotation.
			return;
		}
		this._rb2d.MoveRotation(this._eu.z);
	}

	private bool isOnScreen()
	{
		Vector3 position = base.transform.position;
		Vector3 v = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 v2 = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
		return position.y + 512f >= v.y && position.y - 512f <= v2.y;
	}

	private bool inRange(Vector3 p)
	{
		return Vector3.Distance(base.transform.position, p) < Camera.main.orthographicSize;
	}

	private void playerControl()
	{
		bool mouseButton = Input.GetMouseButton(0);
		// A flip starts only on the frame the button goes down, so holding it does not retrigger.
		if (mouseButton && !this._oldMouseButton)
		{
			this.flip();
		}
		this._oldMouseButton = mouseButton;
	}

	private void OnTriggerStay2D(Collider2D other)
	{
	}

	private void flip()
	{
		this.updateState(FlipperOld.State.flip);
	}

	private void updateState(FlipperOld.State newState)
	{
		if (this._state == newState)
		{
			return;
		}
		this._state = newState;
	}

	public enum State
	{
		norm,
		flip,
		reset
	}
}
