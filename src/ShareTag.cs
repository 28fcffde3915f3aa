using UnityEngine;

/// <summary>
/// Empty behaviour, usable only as a marker component.
/// </summary>
public class ShareTag : MonoBehaviour {
	public ShareTag() {
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
