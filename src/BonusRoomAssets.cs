/*
 * Asset holding bonus room entries, created from the editor menu and searched by room type.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BonusRoomAssets", menuName = "Bonus Room/Assets", order = 1)]
public class BonusRoomAssets : ScriptableObject
{
    public List<BonusRoomData> bonusRooms = new List<BonusRoomData>();

    public BonusRoomData GetBonusRoomPrefab(Level.BONUS_ROOM _bonusRoomType)
    {
        // Finds the first matching entry; no match or an empty list gives null.
        int index = bonusRooms.FindIndex(r => r.type == _bonusRoomType);

        if (index < 0)
            return null;

        return bonusRooms[index];
    }
}
