/*
 * A hidden long-press. While the object is dragged, the first drag frame records an unscaled start
 * time. After more than 5 seconds a cue sound plays once: break_block if debug is on, chest_open
 * otherwise. Releasing after 5 seconds opens the popup and blocks regular buttons.
 */
using UnityEngine;

public class DebugOnOff : MonoBehaviour {

    public GameObject popup;

    float startTime;

    bool flashed;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnMouseDrag()
    {
        // A start time of 0 means no hold is in progress. OnMouseUp resets it to 0.
        if (startTime == 0f)
        {
            startTime = Time.unscaledTime;
        }
        else
        {
            if (startTime != 0f)
            {
                if (Time.unscaledTime - startTime > 5f)
                {
                    if (!flashed)
                    {
                        flashed = true;
                        if (Globals.debugON)
                        {
                            SoundManager.instance.playSound("break_block", 0.8f, false, 1f);
                        }
                        else
                        {
                            SoundManager.instance.playSound("chest_open", 0.8f, false, 1f);
                        }
                    }

                    
                }
            }
        }
    }

    void OnMouseUp()
    {
        

        if (startTime != 0f)
        { 
            if (Time.unscaledTime - startTime > 5f)
            {
                popup.SetActive(true);
                Globals.ignoreRegularButtons = true;
            }
        }

        // The hold is reset on every release, so the next hold starts counting again.
        startTime = 0f;
        flashed = false;
    }
}
