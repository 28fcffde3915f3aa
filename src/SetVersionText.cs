using UnityEngine;

public class SetVersionText : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Appends the fixed suffix -22 to the app version.
        GetComponent<TextComponentImage>().SetText( Application.version + "-" + 22);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
