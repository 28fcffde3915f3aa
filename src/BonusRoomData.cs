using System;
using UnityEngine;

/// <summary>
/// One entry of BonusRoomAssets: the room prefab for a bonus room type and its local position in
/// the chunk.
/// </summary>
[Serializable]
public class BonusRoomData
{
    public Level.BONUS_ROOM type;
    public GameObject prefab;
    public Vector3 initialPos;
}
