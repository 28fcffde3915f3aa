/*
 * Forwards reset to an EnemyBase on the same object, found once at Start; without one, reset does
 * nothing.
 */
using UnityEngine;

public class Resetable : MonoBehaviour {
    public delegate void ResetDelegate();
    ResetDelegate resetDel;

    // Use this for initialization
    void Start () {
        EnemyBase eb = GetComponent<EnemyBase>();

        if (eb) {
            resetDel = eb.reset;
        }

    }

    public void reset() {
        if (resetDel != null) 
            resetDel();
    }

}
