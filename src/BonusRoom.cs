/*
 * Raises the room 16 units on start, spawns a fruit machine as its child, and uses a trigger to
 * track whether the player is inside. Entering while moving left marks the player in; any other
 * entry arms a check in Update that clears the flag once the player's x exceeds 16.
 */
#pragma warning disable 649
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class BonusRoom : MonoBehaviour
{
    public GameObject FruitMachinePF;
    private GameObject _machine;
    public bool playerInRoom;
    public bool treadmillActive;
    private bool _safeDistanceCheck = false;
    
    // Start is called before the first frame update
    private void Start()
    {
        var temp = this.transform.position;
        temp.y += 16;
        this.transform.position = temp;


        _machine = Instantiate(FruitMachinePF);
        _machine.transform.position = new Vector3(0, 0 , 0);
        _machine.transform.SetParent(transform);
        // Set after parenting, so this offset is relative to the room, which is already raised 16
        // units.
        _machine.transform.localPosition = new Vector3(-112, -24, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (_safeDistanceCheck)
        {
            if (Player.instance.transform.position.x > 16f)
            {
                playerInRoom = false;
                _safeDistanceCheck = false;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag.Contains("Player"))
        {//If we hit the player
            
            if (Player.instance.CurrentHorizontalVel < 0)
            {//Player was moving left
                // Only the first leftward entry per visit calls init, so repeated touches while
                // inside don't restart the machine.
                if (playerInRoom == false)
                {
                    _machine.GetComponent<FruitMachine>().init();
                }
                playerInRoom = true;
                _safeDistanceCheck = false;
            }
            else
            {
                _safeDistanceCheck = true;
            }

       
        }
    }

    private void OnDestroy()
    {
        Destroy(_machine);
    }
}
