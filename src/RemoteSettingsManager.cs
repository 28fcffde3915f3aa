/*
 * Keeps one persistent manager that, each time Unity Remote Settings finishes a fetch, tells six
 * systems to read their remote values again. The subscription is tied to OnEnable and OnDisable.
 */
using UnityEngine;

public class RemoteSettingsManager : MonoBehaviour
{
    private static RemoteSettingsManager instance;

    private void OnEnable()
    {
        RemoteSettings.Completed += HandleRemoteValues;
    }

    private void OnDisable()
    {
        RemoteSettings.Completed -= HandleRemoteValues;
    }

    private void Awake()
    {
       Singleton();
    }

    private void Singleton()
    {
        // The first instance survives scene loads; any later copy destroys its own GameObject.
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
     
    }

    /// <summary>
    /// The arguments are ignored: every system reloads after each completed fetch, even if no value
    /// changed.
    /// </summary>
    private static void HandleRemoteValues(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
    {
        PremiumSubscription.LoadRemoteValue();
        CheckOS.LoadRemoteValue();
        SpeedrunLeaderboard.LoadRemoteValue();
        UnityAnalyticsWrapper.LoadRemoteValue();
        AdsManager.LoadRemoteValue();
        Prizes.LoadRemoteValue();
    }
}
