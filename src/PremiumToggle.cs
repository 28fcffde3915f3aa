/*
 * Each time it is enabled, shows toggleButton only when AdsManager reports that ads are removed.
 */
using UnityEngine;

public class PremiumToggle : MonoBehaviour
{

	public GameObject toggleButton;

    private void OnEnable()
    {
        if (AdsManager.instance.AreAdsRemoved())
        {
            toggleButton.SetActive(true);
        } else {
            toggleButton.SetActive(false);
        }
    }
}
