/*
 * Draws an FPS readout in debug builds, showing a smoothed frame time, a running average and
 * counts of dips below 30, 15 and 5 fps. Update smooths the frame time. OnGUI derives fps from it,
 * updates the average and the dip counts, and draws the label. One static instance is kept: a
 * later duplicate resets the existing instance's counters and destroys its own object.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    private float _fps = 1f;
    private float deltaTime;

    private float _avgFPS;
    private float _sumFPS;
    private int _fpsSteps;
    private int _below30 = 0;
    private int _below15 = 0;
    private int _below5 = 0;

    private bool _countsAvail;
    private float _coolDown;

    public static FPSCounter instance = null;

    private void Awake()
    {
        if (null != instance)
        {
            instance.init();
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start() 
    {
        init();

        if (!Debug.isDebugBuild)
        {
            this.gameObject.SetActive(false);
        }
    }

    public void init()
    {
        _avgFPS = 0f;
        _sumFPS = 0f;
        _fpsSteps = 0;
        _below30 = 0;
        _below15 = 0;
        _below5 = 0;
        _countsAvail = false;
        _coolDown = 3f;
    }

    // Update is called once per frame
    void Update() 
    {
        // Exponential smoothing moves the value 10% toward the latest delta each frame. A jump
        // from 0.016 s to 0.033 s gives 0.0177 after one frame.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

    }

    void OnGUI() 
    {
        int w = Screen.width;
        int h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);

        float msec = deltaTime * 1000.0f;
        _fps = 1.0f / deltaTime;

        // A dip is counted only after the cooldown runs out and fps has come back to 30 or more.
        // Each counted dip sets a new 0.5 s cooldown, so one long slowdown is counted once, in the
        // band of the first low reading.
        if(_coolDown > 0)
        {
            _coolDown -= deltaTime;
        }
        else if(_fps >= 30)
        {
            _countsAvail = true;
        }

        if(_countsAvail)
        {
            if(_fps < 5)
            {
                _below5++;
                _countsAvail = false;
                _coolDown = 0.5f;
            }
            else if(_fps < 15)
            {
                _below15++;
                _countsAvail = false;
                _coolDown = 0.5f;
            }
            else if (_fps < 30)
            {
                _below30++;
                _countsAvail = false;
                _coolDown = 0.5f;
            }
        }

        _sumFPS += _fps;
        _fpsSteps++;
        _avgFPS = _sumFPS / _fpsSteps;

        string text = string.Format("{0:0.0} ms ({1:0.} fps) ({2:0} avg fps) [{3:0} < 30fps] [{4:0} < 15fps] [{5:0} < 5fps]", msec, _fps, _avgFPS, _below30, _below15, _below5);

        GUI.Label(rect, text, style);

    }
}
