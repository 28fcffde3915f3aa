/*
 * Hides this object's sprite once ads are removed, checking AdsManager again every three seconds
 * until then.
 */
using UnityEngine;

public class DisableIfUnlocked : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        checkIfAdsAreRemoved();
    }

    public void checkIfAdsAreRemoved()
    {
        if (AdsManager.instance.AreAdsRemoved())
            GetComponent<SpriteRenderer>().enabled = false;
        else
            Invoke("checkIfAdsAreRemoved", 3f);
    }
}
