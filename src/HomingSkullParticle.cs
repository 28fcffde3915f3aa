/*
 * Moves a debris piece with its own per-tick gravity, horizontal friction and spin, and destroys
 * it once it is more than 200 units above or below where it started; setUp gives its launch
 * velocity.
 */
using UnityEngine;

public class HomingSkullParticle : MonoBehaviour
{

    Vector3 _curPos;

    Vector2 _vels;

    float _friction = 0.98f;
    float _gravity = -0.3f;

    Vector3 _eu;
    float _rotVel;

    float _startY;

    // Use this for initialization
    void Start()
    {
        _curPos = transform.position;
        _startY = _curPos.y;
    }

    public void setUp(Vector2 vels)
    {
        _vels = vels;
        _vels.y = _vels.y + 5f;
        // Spin in degrees per physics tick, between -8 and 8.
        _rotVel = 2f*8f*Random.value - 8f;
    }

    void FixedUpdate()
    {
        // Velocities are in units per FixedUpdate tick, not per second: each tick y loses 0.3 and
        // x keeps 98%.
        _vels.y = _vels.y + _gravity;
        _vels.x = _vels.x*_friction;

        _curPos.x = _curPos.x + _vels.x;
        _curPos.y = _curPos.y + _vels.y;

        transform.position = _curPos;

        _eu = transform.eulerAngles;
        _eu.z = _eu.z + _rotVel;

        if (_eu.z > 180f)
        {
            _eu.z = _eu.z - 360f;
        }
        else if (_eu.z < -180f)
        {
            _eu.z = _eu.z + 360f;
        }

        transform.eulerAngles = _eu;

        if (Mathf.Abs(_startY - _curPos.y) > 200)
        {
            Destroy(gameObject);
        }
    }
}
