using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CrowdCheerStart : MonoBehaviour
{
	AudioSource fadeInSouce;
	AudioSource loopSource;

	// Use this for initialization
	void Start ()
	{
	}

	/// <summary>
	/// Waits one second, then starts the looping crowd sound and crossfades it over one second
	/// against the fade-in sound.
	/// </summary>
	IEnumerator DelayedLoopPlay()
	{
		yield return new WaitForSeconds (1f);

		// Both sources must be assigned before this runs, since neither is set in the shown code.
		loopSource.Play();
		loopSource.loop = true;

		//switch sounds by fading them in and out
		loopSource.DOFade(1,1f); 

		fadeInSouce.DOFade (0, 1f);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
