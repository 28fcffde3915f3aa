using UnityEngine;

public class Rubber : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Reacts to any collider whose tag contains "Player".
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.gameObject.tag.Contains("Player"))
        {
            float mX = collision.gameObject.GetComponent<Rigidbody2D>().velocity.x;
        }

    }
}
