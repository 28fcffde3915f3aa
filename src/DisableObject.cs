using UnityEngine;

/// <summary>
/// Turns its own object off on the first frame it is active.
/// </summary>
public class DisableObject : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
	}
}
