/*
 * Runs a lock built from twelve tiles, plus a row of skulls and keys. Tiles are shown and hidden
 * in mirrored pairs (i and 11 - i), one pair at a time. currentIndex is the shared cursor, and
 * SkullTile's finished checks pace each step. A lock without topLock closes when the player is
 * close above it. A top lock shows its tiles at start and, once the player is just below, spawns
 * one skull and one key per living enemy of the TileMap. When every key reaches its skull the
 * tiles retract and the colliders turn off. A dying or respawning player resets the lock.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkullLockController : MonoBehaviour
{
    // Inspector.
    public GameObject lockTilePrefab;
    public GameObject skullTilePrefab;
    public GameObject keyPrefab;

    public bool topLock;

    // Cache.
    TileMap tm;

    List<GameObject> tiles = new List<GameObject>();
    List<GameObject> skulls = new List<GameObject>();
    List<GameObject> keys = new List<GameObject>();

    int currentIndex;

    public enum STATE
    {
        INACTIVE, APPEARING, ONSCREEN, DISAPPEARING, UNLOCKING, UNLOCKED,
    }

    STATE state;

	void Start ()
    {
        tiles.Clear();
        skulls.Clear();
        keys.Clear();

        // Instantiate.
        for (int i = 0; i < 12; i++)
        {
            GameObject go = (GameObject)Instantiate(lockTilePrefab);
            go.transform.parent = this.transform;
            // Left tiles sit at x = 16 to 96. Right tiles skip one slot and sit at 128 to 208 (i =
            // 6 gives 16 + 7*16 = 128), leaving 112 empty; they are also mirrored with x scale -1.
            // Each pair i and 11 - i is symmetric about 112, e.g. 0 and 11 sit at 16 and 208.
            go.transform.localPosition = new Vector3(i < 6 ? 16 + i * 16 : 16 + (i + 1) * 16, 0, 0);
            go.transform.localScale = i < 6 ? new Vector3(1, 1, 1) : new Vector3(-1, 1, 1);
            tiles.Add(go);
        }
        state = STATE.INACTIVE;

        // Cache.
        tm = this.transform.parent.parent.GetComponent<TileMap>();

        if (topLock)
        {
            currentIndex = 0;
            tiles[currentIndex].GetComponent<SkullTile>().show();
            tiles[11 - currentIndex].GetComponent<SkullTile>().show();
            enableTilesColliders();
        }
        else
        {
            currentIndex = 0;
            disableTilesColliders();
        }
	}

	void FixedUpdate ()
    {
        // Positive when the player is above the point 16 units below this lock, negative when
        // below it.
        float playerToSkullDistance = Player.instance.transform.position.y - (this.transform.position.y - 16);

        if (state == STATE.INACTIVE)
        {
            if (topLock)
            {
                // A top lock advances its pairs here while its state stays INACTIVE. Each time the
                // current left tile finishes appearing, the next pair inward is shown, up to index
                // 5.
                if (currentIndex < 6)
                {
                    if (tiles[currentIndex].GetComponent<SkullTile>().hasFinishedAppearing())
                    {
                        currentIndex++;

                        if (currentIndex != 6)
                        {
                            tiles[currentIndex].GetComponent<SkullTile>().show();
                            tiles[11 - currentIndex].GetComponent<SkullTile>().show();
                        }
                    }
                }

                // triggerSkulls returns early while skulls exist, so calling it every step while
                // the player stays in range spawns them only once.
                if (playerToSkullDistance < 0 && playerToSkullDistance > -100)
                {
                    if (Player.instance.transform.position.x < 224)
                    {
                        triggerSkulls();
                    }
                }

                return;
            }
            else if (playerToSkullDistance > 48 && playerToSkullDistance < 100)
            {
                // Between 48 and 100 units above, and only while the player is neither dying nor
                // respawning; the pairs then close outside-in under APPEARING until currentIndex
                // reaches 6.
                if (Player.instance.transform.position.x < 224 && !Player.instance.dying && !Player.instance.respawning)
                {
                    Debug.Log("ACTIVATE!");
                    currentIndex = 0;
                    tiles[currentIndex].GetComponent<SkullTile>().show();
                    tiles[11 - currentIndex].GetComponent<SkullTile>().show();
                    enableTilesColliders();
                    state = STATE.APPEARING;
                }
            }
        }

        else if (state == STATE.APPEARING)
        {
            if (!topLock)
            {
                if (currentIndex < 6)
                {
                    if (tiles[currentIndex].GetComponent<SkullTile>().hasFinishedAppearing())
                    {
                        currentIndex++;

                        if (currentIndex == 6)
                            state = STATE.ONSCREEN;

                        else
                        {
                            tiles[currentIndex].GetComponent<SkullTile>().show();
                            tiles[11 - currentIndex].GetComponent<SkullTile>().show();
                        }
                    }
                }
            }
        }

        else if (state == STATE.ONSCREEN)
        {
            if (topLock)
            {
                // The counter is rebuilt each step and only drops for keys within 5 units of their
                // target. Unlocking therefore needs every key close in the same step; with no
                // skulls it is already 0 and the lock opens at once.
                int skullsToExplode = skulls.Count;

                for (int i = 0; i < skulls.Count; i++)
                {
                    if (!tm.isEnemyAtIndexAlive(skulls[i].GetComponent<Skull>().enemyIndex))
                    {
                        // The key heads for 10 units below its skull, moving 5% of the distance
                        // per step but at least 3 units while farther than 3. For example, 40
                        // units away gives 2, raised to 3; 100 units away gives 5.
                        Vector3 desiredDir = skulls[i].GetComponent<Skull>().transform.position + new Vector3(0, -10, 0) - keys[i].transform.position;

                        Vector3 v = 0.05f * desiredDir;
                        if (v.magnitude < 3 && desiredDir.magnitude > 3)
                            v = 3 * desiredDir.normalized;

                        keys[i].transform.position += v;

                        if (desiredDir.magnitude < 5)
                        {
                            skulls[i].GetComponent<Skull>().explode();
                            keys[i].GetComponent<SkullKey>().explode();
                            skullsToExplode--;
                        }

                        keys[i].GetComponent<SpriteRenderer>().sortingOrder = 3;
                    }
                    else if (skulls[i].GetComponent<Skull>().isOnScreen())
                    {
                        int id = skulls[i].GetComponent<Skull>().enemyIndex;
                        // A key of a living enemy hovers 40 units above that enemy with a 5-unit
                        // sine and cosine wobble, easing 5% of the way there each step.
                        Vector3 desiredPos = tm.enemiesInThisChunk[id].transform.position + new Vector3(5 * Mathf.Sin(5 * Time.time), 40 + 5 * Mathf.Cos(4 * Time.time), 0);

                        Vector3 v = 0.05f * (desiredPos - keys[i].transform.position);
                        keys[i].transform.position += v;

                        keys[i].GetComponent<SpriteRenderer>().sortingOrder = 1;
                    }
                }

                if (skullsToExplode == 0)
                {
                    // Play unlock sound!!!
                    SoundManager.instance.playSound("skull_unlock", 0.8f, false);

                    state = STATE.UNLOCKING;

                    if (currentIndex > 6)
                        currentIndex = 6;
                }
            }
        }

        else if (state == STATE.DISAPPEARING)
        {
            // Hiding runs inside-out. tiles[6] is not disappearing, so the first step only moves
            // to 5 and hides pair 5 and 6. Each later pair is hidden once the previous left tile
            // has vanished, until the cursor reaches -1.
            if (currentIndex >= 0)
            {
                if (tiles[currentIndex].GetComponent<SkullTile>().hasFinishedDisappearing())
                {
                    currentIndex--;

                    if (currentIndex == -1)
                        state = STATE.INACTIVE;

                    else
                    {
                        tiles[currentIndex].GetComponent<SkullTile>().hide();
                        tiles[11 - currentIndex].GetComponent<SkullTile>().hide();
                    }
                }
            }
        }

        else if (state == STATE.UNLOCKING)
        {
            // Same inside-out retraction as DISAPPEARING, but it ends in UNLOCKED with the tile
            // colliders off.
            if (currentIndex >= 0)
            {
                if (tiles[currentIndex].GetComponent<SkullTile>().hasFinishedDisappearing())
                {
                    currentIndex--;

                    if (currentIndex == -1)
                    {
                        state = STATE.UNLOCKED;
                        disableTilesColliders();
                    }
                    else
                    {
                        tiles[currentIndex].GetComponent<SkullTile>().hide();
                        tiles[11 - currentIndex].GetComponent<SkullTile>().hide();
                    }
                }
            }
        }

		if (Player.instance.dying || Player.instance.respawning)
        {
            if (state != STATE.DISAPPEARING && state != STATE.INACTIVE && state != STATE.UNLOCKED)
            {
                // Skulls and keys play their explode animations, and the lists are cleared a
                // second later so triggerSkulls can spawn again. Setting currentIndex to 6 stops
                // the INACTIVE branch from showing more pairs.
                if (topLock)
                {
                    for (var i = 0; i < skulls.Count; i++)
                    {
                        skulls[i].GetComponent<Skull>().explode();
                        keys[i].GetComponent<SkullKey>().explode();
                    }
                    state = STATE.INACTIVE;
                    currentIndex = 6;
                    Invoke("killSkullsAndKeysArrays", 1);
                }
                else
                {
                    // A lock without topLock retracts from its current pair (clamped to 6) and
                    // drops its colliders at once.
                    state = STATE.DISAPPEARING;

                    if (currentIndex > 6)
                        currentIndex = 6;

                    tiles[currentIndex].GetComponent<SkullTile>().hide();
                    tiles[11 - currentIndex].GetComponent<SkullTile>().hide();

                    disableTilesColliders();
                }
            }
            else
            {
                Invoke("killSkullsAndKeysArrays", 2);
            }

            // An unlocked lock closes again: its colliders return, and a top lock restarts showing
            // pairs from the outermost one.
            if (state == STATE.UNLOCKED)
            {
                state = STATE.INACTIVE;
                enableTilesColliders();

                if (topLock)
                {
                    currentIndex = 0;
                    tiles[currentIndex].GetComponent<SkullTile>().show();
                    tiles[11 - currentIndex].GetComponent<SkullTile>().show();
                }
            }
		}
	}

    public void triggerSkulls()
    {
        if (skulls.Count > 0)
            return;

        skulls.Clear();
        keys.Clear();

        if (tm)
        {
            List<int> el = tm.getListOfIndexesEnemiesNotDead();

            int n = el.Count;
            if (n > 0)
            {
                // Play SKULL LOCK sound!!!
                SoundManager.instance.playSound("skull_lock", 0.8f, false);

                // Skulls are spread evenly over 224 units. For example, n = 3 gives step 56, so
                // skulls sit at 56, 112 and 168 with each key starting 10 units below its skull.
                float step = 224.0f / (n + 1);

                for (int i = 0; i < n; i++)
                {
                    // Skulls.
                    GameObject goSkull = (GameObject)Instantiate(skullTilePrefab);
                    // Skulls and keys hang under the lock's parent, and each stores its enemy's
                    // index for the alive checks.
                    goSkull.transform.parent = this.transform.parent;
                    goSkull.transform.localPosition = new Vector3((i + 1) * step, 0, 0);
                    skulls.Add(goSkull);

                    goSkull.GetComponent<Skull>().enemyIndex = el[i];
                    goSkull.GetComponent<Skull>().show();

                    // Keys.
                    GameObject goKey = (GameObject)Instantiate(keyPrefab);
                    goKey.transform.parent = this.transform.parent;
                    goKey.transform.localPosition = new Vector3((i + 1) * step, -10, 0);
                    keys.Add(goKey);

                    goKey.GetComponent<SkullKey>().enemyIndex = el[i];
                    goKey.GetComponent<SkullKey>().show();
                }
            }
        }

        // ONSCREEN is set even when no living enemies were found; a top lock then unlocks on the
        // next step.
        state = STATE.ONSCREEN;
    }

    public void disableTilesColliders()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    public void enableTilesColliders()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].GetComponent<BoxCollider2D>().enabled = true;
        }
    }


    /// <summary>
    /// Reached through Invoke by name, so renaming this method breaks those calls.
    /// </summary>
    public void killSkullsAndKeysArrays()
    {
        skulls.Clear();
        keys.Clear();
    }
}
