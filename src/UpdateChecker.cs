/*
 * A scene-persistent singleton for version checks. The local and remote version codes both start
 * at 22. VersionComparison can raise the remote code from downloaded XML, and only then do
 * IsThereVersionDiff and ShowUpdatePopup report or act on a newer version. ShowUpdatePopup spawns
 * the update popup at the main camera and pauses scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityEngine.SceneManagement;

public class UpdateChecker : MonoBehaviour
{

    public static UpdateChecker instance;

    public GameObject updatePopupPrefab;

    public GameObject genericInfoPopupPrefab;

    int versionCode;

    int remoteVersionCode;

    bool sucessfulRemoteLink;

    bool showingPopupOnStart = false;

    string leapdayVersionURL = "http://www.company.example/dev/leapday/version_debug.xml";

    public bool ShowingPopupOnStart
    {
        get
        {
            return showingPopupOnStart;
        }

        set
        {
            showingPopupOnStart = value;
        }
    }

    // Use this for initialization

    void Awake()
    {
        // The first instance survives scene loads, and any later duplicate destroys its own
        // object.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        remoteVersionCode = versionCode = 22;
    }

    void Start()
    {
        CheckForUpdates();
    }

    public void CheckForUpdates()
    {
    }

    IEnumerator WaitForWebrequest(WWW www)
    {
        yield return www;
        // The text is parsed only when the download has no error and passes TextValidator.
        if (www.error == null && TextValidator.isValid(www.text))
        {
            sucessfulRemoteLink = true;
            VersionComparison(www.text);
        }
        else
        {
            Debug.Log("Version check error");
        }
    }

    void VersionComparison(string data)
    {
        try
        {
            XmlDocument reader = new XmlDocument();
            // With no resolver set, LoadXml does not fetch external resources.
            reader.XmlResolver = null;
            reader.LoadXml(data);

            XmlNode version = reader.FirstChild;
            // The first child node's inner text is read as the remote code. If parsing fails, the
            // catch below leaves the previous remote code in place.
            remoteVersionCode = int.Parse(version.InnerText);
        }
        catch (System.Exception)
        {
            Debug.Log("exception loading/parsing version.xml");
        }
    }

    public bool IsThereVersionDiff()
    {
        if (remoteVersionCode > versionCode)
        {
            return true;
        }
        return false;
    }

    public void ShowUpdatePopup()
    {
        if (remoteVersionCode > versionCode)
        {
            // No update popup is shown while a calendar popup is showing.
            if (CalendarPopUp.popupBeingDisplayed)
            {
                return;
            }
            Debug.Log("character select");

            GameObject popup = Instantiate(updatePopupPrefab);
            popup.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);

            SoundManager.instance.playSound("menu_open", 0.8f, false, 1f);
            // A time scale of 0 pauses time-scaled updates while the popup is open.
            Time.timeScale = 0f;
        }
    }
}
