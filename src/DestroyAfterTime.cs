/*
 * Destroys its game object a set number of seconds after Start, through a delayed Invoke.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    public float time;

    // Use this for initialization
    void Start ()
    {
        Invoke("DoDestroy", time);
    }
	
    void DoDestroy()
    {
        Destroy(gameObject);
    }
}
