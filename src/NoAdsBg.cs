/*
 * Fades a sprite in or out. fadeIn and fadeOut snap alpha to the start value and set a direction
 * flag. Update then steps alpha by 0.1 each frame until it passes the end value, and a finished
 * fade-out deactivates the object.
 */
using UnityEngine;

public class NoAdsBg : MonoBehaviour
{
    private SpriteRenderer _sr;
    private float _alpha;
    private bool _fadeIn;
    private bool _fadeOut;
    private Color _c;

    private float _speed = 0.1f;

    // Use this for initialization
    void Awake()
    {
        _sr = this.gameObject.GetComponent<SpriteRenderer>();

        _alpha = 0;

        _c.a = _alpha;

        _c = _sr.color;
    }

    void Start()
    {
        // Moves the parent under the main camera so the backdrop follows it, then zeroes this
        // object's own local x and y.
        this.transform.parent.SetParent(Camera.main.transform) ;
        Vector3 lp = this.transform.localPosition;

        lp.x = 0;
        lp.y = 0;

        this.transform.localPosition = lp;
    }

    // Update is called once per frame
    void Update()
    {
        if (_fadeIn)
        {
            animateIn();
        }
        if (_fadeOut)
        {
            animateOut();
        }
    }

    public void fadeIn()
    {
        _alpha = 0;
        _c.a = _alpha;
        _fadeIn = true;
        _fadeOut = false;
        _sr.color = _c;
    }

    public void fadeOut()
    {
        _alpha = 1;
        _c.a = _alpha;
        _fadeIn = false;
        _fadeOut = true;
        _sr.color = _c;
    }

    void animateIn()
    {
        _alpha += _speed;
        // Going from 0 to 1 takes about ten frames before the clamp stops the fade.
        if (_alpha > 1)
        {
            _alpha = 1;
            _fadeIn = false;
        }
        _c.a = _alpha;
        _sr.color = _c;
    }

    void animateOut()
    {
        _alpha -= _speed;
        if (_alpha < 0)
        {
            _alpha = 0;
            _fadeOut = false;
            this.gameObject.SetActive(false);
        }
        _c.a = _alpha;
        _sr.color = _c;
    }
}
