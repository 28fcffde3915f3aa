/*
 * Entrance hook whose hide variant responds by deactivating its own GameObject.
 */
using UnityEngine;

public abstract class BonusEntranceBase : MonoBehaviour
{
    public abstract void OpenForDoor();
}

public class BonusEntranceHide : BonusEntranceBase
{
    public override void OpenForDoor()
    {
        gameObject.SetActive(false);
    }
}
