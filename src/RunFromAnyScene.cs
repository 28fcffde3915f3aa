using UnityEngine;
using UnityEngine.SceneManagement;

public class RunFromAnyScene : MonoBehaviour {

    // Use this for initialization
	void Awake () {
        // The first scene loaded jumps to Intro once, so play started from any scene still runs
        // the intro.
        if(!Globals.secondRun){
            Globals.secondRun = true;
            SceneManager.LoadScene("Intro");
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
