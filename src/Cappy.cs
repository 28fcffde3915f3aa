/*
 * Declares a MonoBehaviour component that has no fields or behaviour of its own.
 */
using UnityEngine;
using DG.Tweening;

public class Cappy : MonoBehaviour {

    public Cappy()
    {
       
    }
}
