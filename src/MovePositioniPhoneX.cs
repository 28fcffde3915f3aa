using UnityEngine;

public class MovePositioniPhoneX : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        // Shifts once at start; later moves of the object do not reapply the offset.
        if (Globals.isIphoneX == true) {
            transform.position += Globals.iPhoneXOffset;
        }
    }
}
