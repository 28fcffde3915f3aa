/*
 * Moves the object in a ballistic fall once setVels is called, and destroys it when it is 200
 * units below the player. Time is scaled by 8, gravity removes 16 per scaled second from y
 * velocity, and x velocity is multiplied by 0.98 each frame whatever the frame time. Example: vy
 * 10 at a frame time of 1/60 gives dt ≈ 0.133, so vy drops to about 7.87 and y rises by about
 * 1.05.
 */
using UnityEngine;

public class PowerUpShieldBall : MonoBehaviour
{
	public float ang;
	public bool fallAway;
	private bool _fallAway;

	private Vector2 _vels = Vector2.zero;
	private Vector3 _curPos = Vector3.zero;
	private Vector2 _startVels = Vector2.zero;
	private float _frictionX = .98f;
    private float _gravity = 16;


	void Start()
	{
	}
	public void setVels(float vx, float vy)
	{
		_startVels.x = vx;
		_startVels.y = vy;
		_vels = _startVels;
		// Position is kept in _curPos from here on and written back each frame, which overwrites
		// any other movement of the transform.
		_curPos = transform.position;
		_fallAway = true;
	}
	void Update()
	{
		if(!_fallAway)
			return;

		float dt = Time.deltaTime * 8f;

		//apply ballistics
		_vels.x *= _frictionX;
		_vels.y -= _gravity*dt;

		_curPos.x += _vels.x * dt;
		_curPos.y += _vels.y * dt;

		transform.position = _curPos;

		//destroy if fallen offscreen
		float distBelowMe = Player.instance.transform.position.y - _curPos.y;

		if(distBelowMe > 200)
		{
			Destroy(gameObject);
		}
	}
}
