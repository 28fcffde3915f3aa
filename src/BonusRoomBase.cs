using UnityEngine;

/// <summary>
/// Base of the rooms that TileMap builds beside a checkpoint chunk; TileMap calls Init with itself
/// right after instantiating the room.
/// </summary>
public class BonusRoomBase : MonoBehaviour
{
    public virtual void Init(TileMap tileMap)
    {
    }
}
