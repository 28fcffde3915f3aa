/*
 * Base for doors built from eight tile copies in two columns. The door opens by hiding tiles one
 * at a time and closes by showing them again in reverse order. Subclasses decide when through
 * ShouldOpenDoor and ShouldCloseDoor, which Update polls each frame while a player exists.
 * doorState blocks a new open or close until the running sequence reaches OPEN or CLOSED.
 * progressCounter serves both as the step index and as a flag that silences the open sound after
 * the object is re-enabled.
 */
using System.Collections;
using UnityEngine;

public abstract class BonusRoomDoor : MonoBehaviour
{
    public GameObject doorTile;

    [HideInInspector]
    public bool checkpointUnlocked;

    protected int _doorHeight = 4;
    protected GameObject[] doorTiles;

    protected EDoorState doorState = EDoorState.CLOSED;

    // the doors get opened one at a time
    protected int progressCounter = 0;

    protected abstract bool ShouldCloseDoor();

    protected abstract bool ShouldOpenDoor();

    protected virtual void Start()
    {
        // The first _doorHeight slots hold the column at the door's x, and the next _doorHeight
        // slots hold the column 16 units to its left. Each tile sits 16 units below the previous
        // one.
        doorTiles = new GameObject[_doorHeight * 2];

        for (int i = 0; i< _doorHeight; i++)
        {
            doorTiles[i] = Instantiate(doorTile, new Vector3(transform.position.x, transform.position.y + i * -16), doorTile.transform.rotation);
            doorTiles[i].GetComponent<SpriteRenderer>().sortingOrder = 6;
            doorTiles[i].transform.SetParent(transform);

            doorTiles[i + _doorHeight] = Instantiate(doorTile, new Vector3(transform.position.x - 16.0f, transform.position.y + i * -16), doorTile.transform.rotation);
            doorTiles[i + _doorHeight].GetComponent<SpriteRenderer>().sortingOrder = 6;
            doorTiles[i + _doorHeight].transform.SetParent(transform);
        }
    }

    void OnEnable()
    {
        // On the first enable Start has not run yet, so doorTiles is null and this block is
        // skipped. Later re-enables show every tile and set progressCounter to 1.
        if (doorTiles != null && doorTiles.Length > 0)
        {
            for (int i = 0; i < doorTiles.Length; i++)
            {
                doorTiles[i].SetActive(true);
            }

            doorState = EDoorState.CLOSED;

            progressCounter = 1;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Player.instance != null)
        {
            if (ShouldOpenDoor())
            {
                if (doorState == EDoorState.CLOSED)
                {
                    doorState = EDoorState.OPENING;
                    StartCoroutine(OpenDoor());

                    // A counter of 1 comes only from OnEnable, so the first open after a re-enable
                    // is silent. The reset to 0 below still reaches OpenDoor because the coroutine
                    // waits 0.05 seconds before reading the counter.
                    if(progressCounter != 1)
                        SoundManager.instance.playSound("door_open", 0.8f, false, 1.0f);
                    
                    progressCounter = 0;
                }
            }
            else
            {
                // Closing is checked only when ShouldOpenDoor is false, so opening wins if both
                // conditions hold.
                if (ShouldCloseDoor())
                {
                    if (doorState == EDoorState.OPEN)
                    {
                        progressCounter = 0;
                        SoundManager.instance.playSound("door_close", 0.8f, false, 1.0f);
                        doorState = EDoorState.CLOSING;
                        StartCoroutine(OpenDoor(false));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forces the tiles to match a settled OPEN or CLOSED state and leaves OPENING and CLOSING
    /// alone. It reschedules itself every 5 seconds.
    /// </summary>
    protected void doorSafetyCheck()
    {
        int i = 0;
        if(doorState == EDoorState.OPEN)
        {
            for (i= 0;i<doorTiles.Length;i++)
            {
                if(doorTiles[i].activeSelf == true)
                {
                    doorTiles[i].SetActive(false);
                }
            }
        }
        else if(doorState == EDoorState.CLOSED)
        {
            for (i= 0;i<doorTiles.Length;i++)
            {
                if(doorTiles[i].activeSelf == false)
                {
                    doorTiles[i].SetActive(true);
                }
            }
        }
        Invoke("doorSafetyCheck", 5);
    }

    protected IEnumerator OpenDoor(bool open = true)
    {
        yield return new WaitForSeconds(0.05f);
        // Each step starts a fresh coroutine for the next tile, so eight tiles take nine
        // 0.05-second waits. Opening hides slots from 0 upward, and closing shows them from slot 7
        // downward.
        if (progressCounter < doorTiles.Length)
        {
            if (open)
            {
                doorTiles[progressCounter].SetActive(false);
            }
            else
            {
                doorTiles[doorTiles.Length - 1 - progressCounter].SetActive(true);
            }

            progressCounter++;

            StartCoroutine(OpenDoor(open));
        }
        else
        {
            if(open == true)
            {
                doorState = EDoorState.OPEN;
            }
            else
            {
                doorState = EDoorState.CLOSED;
            }
        }
    }

    protected enum EDoorState
    {
        OPEN,
        OPENING,
        CLOSING,
        CLOSED
    }
}
