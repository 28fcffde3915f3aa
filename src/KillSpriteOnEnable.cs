/*
 * Clears the SpriteRenderer's sprite each time the object is enabled, if the object has a
 * SpriteRenderer.
 */
using UnityEngine;

public class KillSpriteOnEnable : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    void OnEnable() {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

        if (spriteRenderer) {
            spriteRenderer.sprite = null;
        }
    }

}
