/*
 * Keeps a glowing shield on the player, with one orbiting ball per life. init creates the balls.
 * Each Update follows the player, runs the hit overlay animation, flickers the glow and spins the
 * balls. Hit launches a ball and starts a cooldown during which further hits are ignored. Losing
 * the last life switches to a faster destroy animation that launches the final ball and then
 * destroys the shield. While the test power-up is active, a hit launches a copy of a ball and
 * costs no life.
 */
using UnityEngine;
using System.Collections.Generic;


public class PowerUpShield : MonoBehaviour
{
    public int fps = 15;
    float _fGap;
    float _t;
    SpriteRenderer _sr;
    public Sprite[] destroySprites;
    bool _destroy = false;
    public Sprite[] overlaySprites;
    int _overlayIndex;
    public GameObject overlay;
    public Sprite normGlow;
    public Sprite redGlow;
    float _glowAlpha = 0.6f;
    Color _c;
    float _flickerTime = 0.0f;
    bool _beenHit = false;
    int _livesAvail = 1;
    public float invulnerabilityTime = 1.5f;
    float _safetyCooldown = 0.0f;

    public GameObject ShieldBallPF;
    /// <summary>
    /// Holds the balls still in orbit; launched balls are removed from it, and while lives remain
    /// its count equals _livesAvail.
    /// </summary>
    List<GameObject> _balls;
    float _ballDist = 18.0f;
    float _ballSpeed = 400.0f;

    // Use this for initialization
    void Start()
    {
        _sr = gameObject.GetComponent<SpriteRenderer>();

        _overlayIndex = 0;
        _fGap = 1.0f / fps;
        _t = 0.0f;

        _c = _sr.color;
        _c.a = 0.6f;
        _sr.color = _c;

        SoundManager.instance.playSound("shield_start", 0.8f, false);
    }

    public void init(int livesAvail = 1)
    {
        _livesAvail = livesAvail;
        _destroy = false;
        _fGap = 1.0f / fps;
        _t = 0.0f;
        _overlayIndex = 0;
        overlay.GetComponent<SpriteRenderer>().sprite = overlaySprites[_overlayIndex];
        _beenHit = false;


        // Balls
        _balls = new List<GameObject>();
        Vector3 pos = transform.position;
        // Example: three lives give angles 0, 120 and 240. Each position is added onto the
        // previous one, but on the next frame Update replaces every ball position using its angle.
        float deltaAngle = 360.0f / (float)_livesAvail;
        for (int i = 0; i < _livesAvail; i++)
        {
            float angle = deltaAngle * i;
            GameObject ball = Instantiate(ShieldBallPF) as GameObject;
            Vector2 vec = RalnozoUtils.vectorFromAngle(angle, _ballDist, _ballDist);
            pos.x += vec.x;
            pos.y += vec.y;
            ball.transform.position = pos;
            ball.GetComponent<PowerUpShieldBall>().ang = angle;
            // Balls are parented to the shield's parent rather than the shield, so Update places
            // them by hand each frame.
            ball.transform.parent = transform.parent;
            _balls.Add(ball);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Position
        Vector3 _pos = Player.instance.transform.position;
        _pos.y += 3.0f;
        transform.position = _pos;

        // Overlay
        if (_beenHit)
        { // overlay sprite stuff
            bool incSprite = false;
            _t -= Time.smoothDeltaTime;

            // Subtracting the frame time a second time doubles the animation rate.
            if (_destroy)
            { // speed it up when destroying
                _t -= Time.smoothDeltaTime;
            }

            while (_t < 0.0f)
            {
                _t += _fGap;
                _overlayIndex++;
                incSprite = true;
            }
            if (incSprite)
            {
                if (_destroy)
                { // Ran out of lives
                    // From overlay frame 13 on, the remaining ball is launched on the next frame
                    // step, and that step shows no new sprite; the destroy frames then continue.
                    if (_overlayIndex >= 13 && _balls.Count > 0)
                    { // one ball left
                        delayPingBall();
                    }
                    else if (_overlayIndex >= destroySprites.Length)
                    {
                        Destroy(gameObject);
                    } else
                    {
                        overlay.GetComponent<SpriteRenderer>().sprite = destroySprites[_overlayIndex];
                    }
                } else if (_overlayIndex >= overlaySprites.Length)
                { // Reset overlay anim
                    // After one full pass the index alternates. For example, with five overlay
                    // sprites it is set to 3 and shows frame 0 with the normal glow, then steps to
                    // 4 and shows frame 4 with the red glow, then wraps again.
                    _overlayIndex = overlaySprites.Length - 2; // -2 (reverse)
                    overlay.GetComponent<SpriteRenderer>().sprite = overlaySprites[0];
                    _sr.sprite = normGlow;
                } else
                { // continue overlay anim
                    overlay.GetComponent<SpriteRenderer>().sprite = overlaySprites[_overlayIndex];
                    _sr.sprite = redGlow;
                }
            }


            // In destroy mode the cooldown never runs, so _beenHit stays true until the object is
            // destroyed.
            if (!_destroy)
            {
                if (_safetyCooldown > 0.0f)
                {
                    _safetyCooldown -= Time.deltaTime;
                } else
                {
                    resetToNorm();
                }
            }
        }


        // Glow
        if (_destroy)
        {
            _c.a = 0.0f;
        } else
        {
            _flickerTime += Time.deltaTime;
            if (_flickerTime > 0.02f)
            {
                _flickerTime = 0.0f;
                // The toggle fires once more than 0.02 s has passed, swapping the alpha between
                // 0.6 and 0.3.
                _glowAlpha = _glowAlpha > 0.5f ? 0.3f : 0.6f; // don't lerp colour, just flick it on/off
            }
            _c.a = _glowAlpha;
        }
        _sr.color = _c;


        // Ball animaiton
        foreach(GameObject go in _balls)
        {
            Vector3 nextPos = transform.position;
            PowerUpShieldBall ball = go.GetComponent<PowerUpShieldBall>();
            // Balls turn at 400 degrees per second in the direction of decreasing angle.
            float ang = ball.ang - (_ballSpeed * Time.deltaTime);
            float wrappedAngle = wrapAngle(ang);
            ball.ang = wrappedAngle;
            Vector2 vec = RalnozoUtils.vectorFromAngle(wrappedAngle, _ballDist, _ballDist);
            nextPos.x += vec.x;
            nextPos.y += vec.y;
            go.transform.position = nextPos;
        }
    }

    private void resetToNorm()
    {
        _overlayIndex = 0;
        overlay.GetComponent<SpriteRenderer>().sprite = overlaySprites[_overlayIndex];
        _beenHit = false;
        _sr.sprite = normGlow;
    }

    private float wrapAngle(float val)
    {
        // Keeps angles in [-180, 180]; for example, 190 becomes -170.
        while(val > 180.0f) { val -= 360.0f; }
        while(val < -180.0f) { val += 360.0f; }
        return val;
    }

    private bool CanLoseLives()
    {
        return !Globals.IsTestPowerUpActive();
	}
  
    public void Hit()
    {
        // _beenHit doubles as the invulnerability flag: hits are ignored until resetToNorm clears
        // it when the cooldown runs out.
        if (_beenHit)
            return;

        Shake.Instance.DoShakeRotation(0.1f, 4.0f, 100);

        _beenHit = true;
        _sr.sprite = redGlow;
        if (CanLoseLives()) {
            _livesAvail--;
        }
        else {
            // The test path returns before the life check, so the lives count and the ball list
            // stay unchanged.
            PingBallWithoutLosing();
            _safetyCooldown = invulnerabilityTime;
            SoundManager.instance.playSound("shield_hit", 0.6f, false);
            return;
        }
        if (_livesAvail > 0)
        {
            // pingBall removes the last ball, so the remaining count matches _livesAvail before
            // resetBallPositions respaces them; for example, three lives become two balls at 0 and
            // 180 degrees.
            pingBall();
            resetBallPositions();
            _safetyCooldown = invulnerabilityTime;
            SoundManager.instance.playSound("shield_hit", 0.6f, false);
        }
        else
        {
            // With no lives left, the single remaining ball is hidden here and launched later by
            // delayPingBall.
            _balls[0].GetComponent<SpriteRenderer>().enabled = false;
            _destroy = true;
            _overlayIndex = 0;
            overlay.GetComponent<SpriteRenderer>().sprite = destroySprites[_overlayIndex];
            SoundManager.instance.playSound("shield_end", 1.0f, false);
        }
    }

    public bool IsInvulnerable() {
        // NOTE: Technically not invulnerable if running the test shield
        return _beenHit;
	}

    private void PingBallWithoutLosing()
	{
        // Clones the first ball and launches the clone, while the original stays in orbit.
        PowerUpShieldBall ball = Instantiate(_balls[0], _balls[0].transform.position, _balls[0].transform.rotation).GetComponent<PowerUpShieldBall>();
       	float X = ball.transform.position.x - Player.instance.transform.position.x;
        // Vertical speed is 35 to 45. Horizontal speed is 0.8 times the ball's x offset from the
        // player, so balls fly away on the side they were on.
        float Y = Random.value * 10.0f + 35.0f;
        ball.setVels(X * 0.8f, Y);
    }

    private void pingBall()
    {
        int index = _balls.Count- 1;
        PowerUpShieldBall ball = _balls[index].GetComponent<PowerUpShieldBall>();
        float X = _balls[index].transform.position.x - Player.instance.transform.position.x;
        float Y = Random.value * 10.0f + 35.0f;
        ball.setVels(X * 0.8f, Y);
        _balls.RemoveAt(index);
    }

    private void delayPingBall()
    {
        Vector3 pos = transform.position;
        int index = 0;
        _balls[index].transform.position = pos;
        _balls[index].GetComponent<SpriteRenderer>().enabled = true;
        PowerUpShieldBall ball = _balls[index].GetComponent<PowerUpShieldBall>();
        // The ball is launched from the shield centre, so only a random value sets the x speed,
        // from 0 to 8 after scaling.
        float X = Random.value * 10.0f;
        float Y = Random.value * 10.0f + 35.0f;
        ball.setVels(X * 0.8f, Y);
        _balls.RemoveAt(index);
    }

    private void resetBallPositions()
    {
        Vector3 pos = transform.position;
        float deltaAngle = 360.0f / (float)_livesAvail;
        for (int i = 0; i < _livesAvail; i++)
        {
            float angle = deltaAngle * i;
            GameObject ball = _balls[i];
            Vector2 vec = RalnozoUtils.vectorFromAngle(angle, _ballDist, _ballDist);
            pos.x += vec.x;
            pos.y += vec.y;
            ball.transform.position = pos;
            ball.GetComponent<PowerUpShieldBall>().ang = angle;
        }
    }

    public void removeAllBalls()
    {
        // Destroys the balls from the end and then clears the list, leaving no orbiting balls for
        // Update to move.
        for (int i = _balls.Count - 1; i >= 0; i--)
        {
            Destroy(_balls[i]);
        }
        _balls.Clear();
    }
}
