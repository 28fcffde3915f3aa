/*
 * Shows two labels only while ad testing is on, and fills the provider label from whichever test
 * flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestingAdsText : MonoBehaviour
{
    public Text adsText;
    public Text adsProvider;

    private void Start()
    {
        DisplayAdsTesting();
        adsProvider.text = GetCurrentAdProvider();
    }

    private void DisplayAdsTesting()
    {
        bool _enabled = Globals.IsTestingAds();

        adsText.enabled = _enabled;
        adsProvider.enabled = _enabled;
    }

    /// <summary>
    /// Flags are checked in a fixed order, so when several are set the first one wins. With none
    /// set, the label reads NONE.
    /// </summary>
    private string GetCurrentAdProvider()
    {
        if (Globals.testAdColony)
        {
            return "ADCOLONY";
        }

        if (Globals.testAppLovin)
        {
            return "APPLOVIN";
        }

        if (Globals.testChartBoost)
        {
            return "CHARTBOOST";
        }

        if (Globals.testVungle)
        {
            return "VUNGLE";
        }

        if (Globals.testIronSource)
        {
            return "IRONSOURCE";
        }

        return "NONE";
    }
}
