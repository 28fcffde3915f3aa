/*
 * Reports frame timing on screen. After a three-second wait, each Update blends the unscaled frame
 * time into a smoothed value and stores it. Every Granularity frames, CalcFPS averages the stored
 * samples into an fps reading and counts low readings in bins. OnGUI draws the smoothed
 * milliseconds, the latest fps and the bins along the top of the screen.
 */
using UnityEngine;
using System.Collections.Generic;	

public class FPSReporter : MonoBehaviour
{
    public float avgFrameRate;

    private List<double> times;

    public int Granularity = 5;
	private int _counter = 5;

    private double _fps = 1.0d;

    private float deltaTime = 0.0f;

	private int _below30 = 0;
	private int _below15 = 0;
	private int _below5 = 0;

	private float _coolDown = 0.0f;

    void Start()
    {
        //Initial Reset
        times = new List<double>();
		_counter = Granularity;
        _fps = 0;
		_below30 = 0;
		_below15 = 0;
		_below5 = 0;
		// No samples are taken until this many seconds have passed since Start.
		_coolDown = 3.0f;
	}

	void Update()
	{
		if (_coolDown > 0) {
			_coolDown -= Time.deltaTime;
			return;
		}

		if (_counter <= 0) {
			CalcFPS ();
			times.Clear();
			_counter = Granularity;
		}

        //Math stuff
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
		times.Add(deltaTime);

		_counter--;
        //Average FPS calculation
        avgFrameRate = Time.frameCount / Time.time;

		
	}

    public void CalcFPS()
    {   
        //FPS calculation
        double sum = 0;
        foreach(double time in times) {
            sum += time;
        } 

        // Averages every sample kept since the last reading, e.g. an average of 0.02 s gives 50 fps.
        double avg = sum / times.Count;
		
        _fps = (1.0f / avg);

		// Each reading lands only in the lowest bin that applies, so 4 fps counts below 5 but not
		// below 15 or 30.
		if (_fps < 5) {
			_below5++;
		} else if (_fps < 15) {
			_below15++;
		} else if (_fps < 30) {
			_below30++;
		}

    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = (h * 2 / 100);
        style.normal.textColor = new Color(0f, 1f, 0f, 1f);
        float msec = deltaTime * 1000.0f;
        string text = string.Format(
			"{0:0.0} ms ({1:0.} fps) [{2:0} < 30fps] [{3:0} < 15fps] [{4:0} < 5fps]", 
			msec, 
			_fps, 
			_below30,
			_below15,
			_below5);
        GUI.Label(rect, text, style);
    }

    void OnDisable()
    {

    }

}
