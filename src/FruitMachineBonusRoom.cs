/*
 * Positions a bonus room and its fruit machine, and tracks whether the player is inside it. Start
 * lifts the room 16 units and spawns the machine as a child. The trigger uses the player's
 * horizontal velocity to tell entry from exit. An exit only arms a check that Update finishes once
 * the player is past x 16.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;

public class FruitMachineBonusRoom : BonusRoomBase
{
    public GameObject FruitMachinePF;
    GameObject _machine;
    public bool playerInRoom;
    public bool treadmillActive;
    bool _safeDistanceCheck;

    /// <summary>
    /// Indexes 3, 8 and 14 are the only ones IsIndexCorrect accepts.
    /// </summary>
    static List<int> CHECKPOINT_INDEXES = new List<int>() {3,8,14};

    public FruitMachineBonusRoom(){}

    public static bool IsIndexCorrect(int index)
    {
        return CHECKPOINT_INDEXES.Contains(index);
    }
    public override void Init(TileMap _tileMap)
    {
    }

    void Start()
    {
        Vector3 pos = transform.position;
        pos.y += 16;
        transform.position = pos;

        _machine = Instantiate(FruitMachinePF);
        _machine.transform.position = new Vector3(0,0,0);
        _machine.transform.SetParent(transform);
        _machine.transform.localPosition = new Vector3(-112,-24,0);
    }

    void Update()
    {
        if (_safeDistanceCheck)
        {
            if(Player.instance.transform.position.x > 16)
            {
                playerInRoom = false;
                _safeDistanceCheck = false;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag.Contains("Player"))
        {
            // Moving left counts as entering; zero or rightward velocity falls to the exit branch.
            if(Player.instance.CurrentHorizontalVel < 0)
            {
                // The machine is initialised only on the first entry, so re-triggering while
                // already inside does not restart it.
                if (!playerInRoom)
                {
                    _machine.GetComponent<FruitMachine>().init();
                }
                playerInRoom = true;
                _safeDistanceCheck = false;
            }
            else
            {
                if (playerInRoom)
                {
                }
                // The player is not marked out here; Update clears playerInRoom once the player's
                // world x passes 16.
                _safeDistanceCheck = true;
            }
        }
    }

    void OnDestroy()
    {
        Destroy(_machine);
    }

}
