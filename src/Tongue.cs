using UnityEngine;

public class Tongue : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        // Logs every contact; it has no other effect.
        Debug.Log("TONGUE OnCollisionEnter2D");
    }
}
