/*
 * A star particle that moves in a straight line at a fixed velocity per frame, with no deltaTime.
 * Once it has travelled farther than its allowed distance, it hands itself back to its
 * NoAdsUpSellSign for reuse. init must run before it moves: it picks a random sprite, resets the
 * travelled distance and turns the angle in degrees into a velocity.
 */
using UnityEngine;

public class NoAdsStar : MonoBehaviour
{
    private SpriteRenderer _sr;
    private Vector2 _vels = Vector2.zero;
    private Vector2 _distTravelled = Vector2.zero;
    private Vector3 _tp = Vector3.zero;
    private float _dist;
    private float _ang;
    private float _speed;
    private NoAdsUpSellSign _control;

    // Use this for initialization
    void Awake()
    {
        _sr = this.gameObject.GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        moveMe();
    }

    public void init(NoAdsUpSellSign control, Vector3 startPos, float angle, float speed, float dist)
    {
        int rnd = Random.Range(0, sprites.Length);
        _sr.sprite = sprites[rnd];

        _control = control;
        _tp = startPos;
        _ang = angle;
        _speed = speed;
        _dist = dist;

        this.transform.position = _tp;

        _distTravelled = Vector2.zero;

        _vels = vectorFromAngle(_ang, _speed, _speed);
    }

    void moveMe()
    {
        _tp.x += _vels.x;
        _tp.y += _vels.y;

        _distTravelled.x += _vels.x;
        _distTravelled.y += _vels.y;

        this.transform.position = _tp;

        // removeStar deactivates the star, so Update stops and it does not move again until init
        // is called.
        if (_distTravelled.magnitude > _dist)
        {
            _control.removeStar(this.gameObject);
        }
    }

    Vector2 vectorFromAngle(float angle, float xForce, float yForce)
    {
        float xf = Mathf.Cos(Mathf.Deg2Rad * angle) * xForce;
        float yf = Mathf.Sin(Mathf.Deg2Rad * angle) * yForce;
        return new Vector2(xf, yf);
    }

    public Sprite[] sprites;
}
