/*
 * A sprite button that shows an over sprite while the mouse pointer is inside its bounds and an up
 * sprite otherwise, and invokes myevent when a press that began inside the bounds is released
 * inside them. Start caches the main camera and renderer. Update converts pointer positions to
 * world space and tests them with vectorIntersect. updateGraphic applies the sprite chosen from
 * _isOver. Setting unavailable stops all hit testing and sprite changes.
 */
using UnityEngine;
using UnityEngine.Events;

public class BasicButton : MonoBehaviour {

    public UnityEvent myevent;

    Vector3 touchPos;
    public Sprite up_sprite;
    public Sprite over_sprite;
    public bool _isOver;
    /// <summary>
    /// Set on the press frame only when the press hits the button, and release fires myevent only
    /// while it is still set, so a press outside followed by a release inside does nothing.
    /// </summary>
    protected bool _clickAvail;

    protected SpriteRenderer _sr;
    public bool dormant;
    public bool unavailable = false;
    private Camera cachedCamera;
    // Use this for initialization
    void Start () {
        cachedCamera = Camera.main;
        _sr =  GetComponent<Renderer>() as SpriteRenderer;
        _sr.sprite = up_sprite;
        _isOver = false;
        updateGraphic();
	}
	
	// Update is called once per frame
	void Update () {
        if (unavailable)
        {
            return;
        }
        if (Input.touchCount > 0)
        {
            // When any touch exists, the first touch drives click testing; otherwise the mouse
            // position does.
            touchPos = cachedCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
        } else
        {
            touchPos = cachedCamera.ScreenToWorldPoint(Input.mousePosition);
        }

        bool old = _isOver;
        // Hover is always tested from the mouse position, even while a touch is active.
        Vector3 fingerPos = cachedCamera.ScreenToWorldPoint(Input.mousePosition);
	    
		if (vectorIntersect(fingerPos))
		{
			_isOver = true;
		}
        else
        {
            _isOver = false;
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (vectorIntersect(touchPos)) {
                _clickAvail = true;
            } else
            {
                _clickAvail = false;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (_clickAvail)
            {
                if (vectorIntersect(touchPos))
                {
                    myevent.Invoke();
                }
                _clickAvail = false;
            }
            // Every release clears hover so the up sprite shows, even if the pointer is still over
            // the button.
            _isOver = false;
            updateGraphic();
        }

        // The sprite is rewritten only when hover changed or a press is pending, not every frame.
        if (_clickAvail || old != _isOver)
        {
            updateGraphic();
        }
	}

    /// <summary>
    /// Point-in-rectangle test against the renderer's world bounds, shrunk by 0.01 on each side,
    /// with z ignored. For bounds with x from 0 to 2, x = 0.005 fails and x = 1 passes.
    /// </summary>
    protected virtual bool vectorIntersect(Vector3 v3)
    {
        if (v3.x < _sr.bounds.min.x+.01f)
        {
            return false;
        }
        if (v3.x > _sr.bounds.max.x-.01f)
        {
            return false;
        }
        if (v3.y < _sr.bounds.min.y+.01f)
        {
            return false;
        }
        if (v3.y > _sr.bounds.max.y-.01f)
        {
            return false;
        }

        return true;
    }
    
    protected void updateGraphic()
    {
        if (_isOver)
        {
            _sr.sprite = over_sprite;
        }
        else
        {
            _sr.sprite = up_sprite;
        }
    }
}
