/*
 * Door for the fruit machine bonus room. It finds the room two levels up its hierarchy and opens
 * or closes based on the room's treadmill and player flags.
 */
using UnityEngine;

public class FruitMachineDoor : BonusRoomDoor
{
    FruitMachineBonusRoom _br;

    protected override void Start()
    {
        base.Start();
        _br = transform.parent.transform.parent.gameObject.GetComponent<FruitMachineBonusRoom>();
    }

    protected override bool ShouldOpenDoor()
    {
        bool shouldOpen;
        if (!_br.treadmillActive)
        {
            // A player with fruit opens the door when the door is less than 100 units above them:
            // a door at y 300 and a player at y 250 give 50. A player above the door gives a
            // negative difference, which also passes.
            if (Player.instance.FruitCount > 0 && transform.position.y - Player.instance.transform.position.y < 100.0f)
            {
                shouldOpen = true;
            }
            else
            {
                shouldOpen = Player.instance.FruitCount <= 0 && _br.playerInRoom;
            }
        }
        else
        {
            shouldOpen = false;
        }
        return shouldOpen;
    }

    protected override bool ShouldCloseDoor()
    {
        return !_br.playerInRoom || _br.treadmillActive;
    }
}
