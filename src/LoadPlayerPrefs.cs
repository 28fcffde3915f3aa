using UnityEngine;

public class LoadPlayerPrefs : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        // Done in Awake so saved data is loaded before other scripts run Start.
        PlayerPrefsUtil.LoadSave();

    }
	
	void Start () {
	
	}

    // Update is called once per frame
    void Update () {
	
	}
}
