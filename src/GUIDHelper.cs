/*
 * Keeps one identifier per install. The first instance survives scene loads and reads the id from
 * PlayerPrefs. When none is stored, it takes the device identifier, or a fresh random GUID for one
 * specific identifier value, and then saves it.
 */
using UnityEngine;
using System;

public class GUIDHelper : MonoBehaviour {

    public static GUIDHelper instance;
    public static string guid;
    // Use this for initialization
	void Awake () {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            guid = PlayerPrefs.GetString("guid");

            if(guid == string.Empty) {
                guid = SystemInfo.deviceUniqueIdentifier;
                if(guid == "cd9e459ea708a948d5c2f5a6ca8838cf") {
                    guid = Guid.NewGuid().ToString();
                }
                PlayerPrefs.SetString("guid", guid);
                PlayerPrefs.Save();
            }

        }
        else
            Destroy(gameObject);
	}
	
    void Start () {
	}
	
	void Update () {
	
	}

}
