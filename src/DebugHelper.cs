/*
 * Checks the current level's chunk list for repeated chunk names when runItOnce is ticked, then
 * clears the flag so the check runs only once.
 */
using UnityEngine;

public class DebugHelper : MonoBehaviour {

    public bool runItOnce = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (runItOnce)
        {
            runItOnce = false;
            testTheLevelForDoubleChunks();
        }
	}

    /// <summary>
    /// Compares each non-checkpoint chunk name against every other chunk, O(n²). The first match
    /// logs the name and both indices, for example 3:7, and returns, so the mirrored pair 7:3 is
    /// never reached.
    /// </summary>
    private void testTheLevelForDoubleChunks()
    {
        for (int t = 0; t < Level.instance.levelChunks.Count; t++)
        {
            if (Level.instance.levelChunks[t].name.Contains("checkpoint"))
                continue;
            
            for (int h = 0; h < Level.instance.levelChunks.Count; h++)
            {
                if (h == t)
                    continue;

                if (Level.instance.levelChunks[t].name == Level.instance.levelChunks[h].name)
                {
                    Debug.Log(Level.instance.levelChunks[t].name);
                    Debug.Log(t + ":" + h);
                    Debug.Log("done!");
                    return;
                }

            }
        }

        Debug.Log("done!");
    }
}
