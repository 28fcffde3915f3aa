/*
 * Declares 2D trigger stay and exit handlers whose bodies are empty.
 */
using UnityEngine;

public class GhostCollider : MonoBehaviour
{
	void OnTriggerStay2D(Collider2D other) {
    }

    void OnTriggerExit2D(Collider2D other) {
    }
}
