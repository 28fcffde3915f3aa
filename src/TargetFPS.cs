/*
 * Exposes a target frame rate, default 60, and a scene-persistence flag in the Inspector.
 */
using UnityEngine;

public class TargetFPS : MonoBehaviour {

    public bool dontDestroyOnLoad;
	public int targetFPS = 60;

	void Awake () {
    }

}
