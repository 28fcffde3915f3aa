/*
 * Holds one serialized Level.ELEMENT_NEEDED_SET, created empty, for editing on a component.
 */
using UnityEngine;


public class NewThemeFilter : MonoBehaviour
{
    public Level.ELEMENT_NEEDED_SET whatWeWantSet = new Level.ELEMENT_NEEDED_SET();


}
