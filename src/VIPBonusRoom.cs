/*
 * Initializes its VIP present with the tile map's checkpoint number.
 */
using UnityEngine;

public class VIPBonusRoom : BonusRoomBase {

    public VIPPresent VIPPresent;

    public override void Init(TileMap tileMap) {
        VIPPresent.Init(tileMap.checkpointNum);
    }

}
