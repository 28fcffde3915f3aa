/*
 * A switch that, when an object whose tag contains Player collides with it, plays a push-in sprite
 * animation at 12 frames per second, disables its collider and broadcasts timeTilesActivate
 * through its parent's hierarchy. Update steps the animation only while _animate is set. Frame 3
 * calls activateTiles and frame 6 halts the animation. timeSwitchReactivate re-enables the
 * collider and resumes the animation from where it halted.
 */
using UnityEngine;

public class TimerSwitch : MonoBehaviour {

    public Sprite[] sprites;
    private SpriteRenderer _sr;
    private float _fGap;
    private int _fps = 12;
    private float _t;
    private int _index;
    private bool _animate;
    private bool _pushIn;

    // Use this for initialization
    void Start () {
        _sr = GetComponent<SpriteRenderer>();
        _index = 0;
        _fGap = 1f / _fps;
        _t = 0f;
        _animate = false;
        _pushIn = false;
	}
	
	// Update is called once per frame
	void Update () {
        if (_animate)
            animateSprites();
	}

    void animateSprites()
    {
        bool success = false;

        // The elapsed time is counted down against a 1/12 s frame gap, and the loop can advance
        // several frames in one call.
        _t -= Time.fixedDeltaTime;
        while (_t < 0)
        {
            _t += _fGap;
            _index++;
            success = true;
        }

        // Running past the last sprite wraps to frame 0 and stops, which is how a reactivated
        // switch, resuming after frame 6, returns to its first sprite.
        if (_index >= sprites.Length)
        {
            _index = 0;
            _animate = false;
        }

        // testing for animation stop
        if (success) {
            // Reaching frame 3 calls activateTiles again; this repeats the broadcast but skips the
            // sounds because _pushIn is already set.
            if (_index == 3)
                activateTiles();
            if (_index == 6)
            {
                _pushIn = false;
                _animate = false;
            }
            _sr.sprite = sprites[_index];
        }
    }
    
    void activateTiles()
    {
        if (!_pushIn)
        {
            SoundManager.instance.playSound("timerswitch", 0.8f, false, 1f);
            SoundManager.instance.playSound("tick", 0.8f, false, 1f);
        }
        _animate = true;
        _pushIn = true;
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        // DontRequireReceiver means objects without a timeTilesActivate method raise no error.
        transform.parent.BroadcastMessage("timeTilesActivate", SendMessageOptions.DontRequireReceiver);
    }

    public void timeSwitchReactivate()
    {
        _animate = true;
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
        _animate = true;
        SoundManager.instance.playSound("timerswitch_reset", 0.8f, false, 1f);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.gameObject.tag.Contains("Player"))
        {
            // Contacts are ignored while animating, so a touch during the animation does not
            // trigger the switch again.
            if (_animate) return;
            activateTiles();
        }
    }
}
