/*
 * Sets both the last played day and the last clicked day to the current time in Awake, so they are
 * ready before Start methods in the same scene run.
 */
using UnityEngine;
using System.Diagnostics;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class FirstScriptEverRun : MonoBehaviour {

    public FirstScriptEverRun()
    {
    }

	void Awake () {
        Globals.lastPlayedDay = Globals.getCurrentTime();
        Globals.lastClickedDay = Globals.getCurrentTime();
    }
    
    void Start () {
    }

    // Update is called once per frame
    void Update () {
	
	}
}
