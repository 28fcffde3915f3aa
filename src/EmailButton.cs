using UnityEngine;

public class EmailButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// The mail link opens only when the press ends on this same collider.
    /// </summary>
    void OnMouseUpAsButton()
    {
        Application.OpenURL("mailto:support@company.example");
    }
}
