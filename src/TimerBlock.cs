/*
 * Plays a one-shot sprite sequence for a hidden block once timeTilesActivate turns on its renderer
 * and collider. Frames advance on a fixed-step timer with a slow middle stretch. The collider
 * drops near the end and a pop sound follows after a delay. After the last frame the block hides
 * again and broadcasts timeSwitchReactivate to objects under its parent.
 */
using UnityEngine;
using System;
using System.Collections;

public class TimerBlock : MonoBehaviour
{
    public Sprite[] sprites;              

    SpriteRenderer _sr;
    float _fGap;
    float _t;
    int _index;
    int _fps = 10;
    bool _animate;
    
    void Start ()
    {
        _sr = this.GetComponent<SpriteRenderer> ();
        
        _index = 0;
        _fGap = 1.0f / _fps;
        _t = 0f;
		_sr.sprite = sprites [_index];
        _sr.enabled = false;
        _animate = false;

        this.gameObject.GetComponent<BoxCollider2D> ().enabled = false;
    }

    void FixedUpdate ()
    {       
        if (_animate)
		    animateSprites ();
    }

    public void timeTilesActivate()
    {
        _sr.enabled = true;
        _animate = true; 
        this.gameObject.GetComponent<BoxCollider2D> ().enabled = true;
    }

	private void changeFrameRate ( int fps ) {
		_fGap = 1.0f / fps;
	}
        
	void animateSprites()
	{
		bool changed = false;
        // _t counts down, and each time it falls below 0 a frame gap is added and the index
        // advances, so several frames can pass in one step. Because _t starts at 0, sprite 0 is
        // replaced on the first animated step.
        _t -= Time.fixedDeltaTime;

		while ( _t < 0 )
		{        
			_t += _fGap;  
            _index += 1;
			changed = true;
		}

		if ( _index >= sprites.Length ) 
		{			
			_index = 0;
			_animate = false;
            gameObject.transform.parent.BroadcastMessage ("timeSwitchReactivate", SendMessageOptions.DontRequireReceiver);
            _sr.enabled = false;
            this.gameObject.GetComponent<BoxCollider2D> ().enabled = false;
		}
		if ( changed )
		{

            // A new rate applies from the next frame: frames 6 to 19 last 0.5 s each (7 s in all)
            // and the rest last 0.1 s. A dying player brings back 10 fps at the next frame change.
            if( _index == 5 )
            {
                changeFrameRate (2);
			}
            else if ( _index == 19 || Player.instance.dying )
            {
				changeFrameRate ( _fps );
			}
			else if ( _index == 21 )
			{
                this.gameObject.GetComponent<BoxCollider2D> ().enabled = false;
                StartCoroutine (playPopSFX());
			}

			_sr.sprite = sprites [_index];
		}
	}
		
	IEnumerator playPopSFX () 
	{
		// Range with int arguments returns 10 to 39, so the pop plays 0.2 to 0.78 s later.
		float w = UnityEngine.Random.Range (10, 40) * 0.02f;
		yield return new WaitForSeconds (w);
		SoundManager.instance.playSound("fruit_collect", UnityEngine.Random.Range(-0.3f, 0.3f), 1f, false, 1f, 128);
	}
}
