using UnityEngine;

public class TimeScale : MonoBehaviour {
    [Range(0,1)]
    public float m_TimeScale = 1;

    // Use this for initialization
    void Start () {
        // Logs a reminder on every scene start; m_TimeScale is limited to 0..1.
        Debug.Log("DEBUG TIME SCALE IN PROJECT - REMOVE BEFORE BUILD");
    }
	
	// Update is called once per frame
	void Update () {

    }
}
