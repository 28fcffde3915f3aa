/*
 * Inspector switches for debug builds: ticking killPlayerPrefs deletes and saves all PlayerPrefs
 * once, then the flag clears itself so the wipe doesn't repeat.
 */
using UnityEngine;


public class KillPlayerPrefs : MonoBehaviour {

    public bool killPlayerPrefs;
    public bool setAdsRemoved;
    public bool setCurrentCups;

    // Use this for initialization
    void Start () {
        Update();
	}
	
	// Update is called once per frame
	void Update () {

        // Release builds ignore every switch.
        if (!Debug.isDebugBuild)
            return;

        if (killPlayerPrefs) {
            killPlayerPrefs = false;
            Debug.Log("KILLING PLAYER PREFS");
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }


        if(setAdsRemoved) {
            setAdsRemoved = false;
        }
	}
}
