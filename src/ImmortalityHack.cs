/*
 * Calls lateFix by name, through Invoke, 0.1 seconds after Start.
 */
using UnityEngine;

public class ImmortalityHack: MonoBehaviour {
    public bool disableSpriteRenderer = false;
    public bool moveGameObjectOutOfView = true;

    void Start(){
        Invoke("lateFix", 0.1f);
    }

    public void lateFix(){
    }

}
