/*
 * Ties the object's y to the main camera's y so it scrolls at a different rate from the camera.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {

    public float parallaxFactor;

    float originalY;

    Camera cachedCamera;

    // Use this for initialization
    void Start () {
        originalY = transform.position.y;
        cachedCamera = Camera.main;
    }
	
	// Update is called once per frame
	void Update () {
        var position = transform.position;
        // Works out to cameraY*(1-f) + originalY*f; with f 0.5, the camera at 10 and originalY 0
        // this gives 5, while f 0 follows the camera and f 1 stays put.
        position.y = cachedCamera.transform.position.y * (-parallaxFactor)
            + (cachedCamera.transform.position.y + originalY * parallaxFactor);

        transform.position = position;
    }
}
