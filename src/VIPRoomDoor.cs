/*
 * Opens the door when the present can be opened and the door is under 100 units above the player,
 * and closes it when the present can't be opened and the player is past x 16.
 */
using UnityEngine;

public class VIPRoomDoor : BonusRoomDoor {

    public VIPPresent VIPPresent;

    protected override bool ShouldOpenDoor() {
        // With no player, the door neither opens nor closes.
        if(!Player.instance)
            return false;

        return VIPPresent.CanOpenPresent() && (transform.position.y - Player.instance.transform.position.y) < 100f;
    }

    protected override bool ShouldCloseDoor() {
        if (!Player.instance)
            return false;
        
        return !VIPPresent.CanOpenPresent() && Player.instance.transform.position.x > 16f;
    }

}
