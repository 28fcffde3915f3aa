using UnityEngine;

public class RotateElement : MonoBehaviour {

    public float anglePerFrame;
    public bool timeBased = false;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Degrees per frame, or per second when timeBased is set.
        transform.Rotate(0, 0, anglePerFrame * (timeBased ? Time.deltaTime : 1f));
	
	}
}
