/*
 * Each time the object is enabled, sets the toggle's icon from an integer pref. A value of 1 or a
 * missing key leaves the toggle up, and any other value puts it down.
 */
using UnityEngine;

public class TogglePrefs : MonoBehaviour {

    public string pref_name;
    public bool disableIfNoPref = false;


    private void OnEnable()
    {
        LeapDay.Button toggle = GetComponent<LeapDay.Button>();

        // With disableIfNoPref set, a missing key deactivates the object and skips the icon
        // update.
        if (disableIfNoPref)
        {
            bool inactiveFlag = PlayerPrefs.HasKey(pref_name);

            this.gameObject.SetActive(PlayerPrefs.HasKey(pref_name));

            if (!inactiveFlag)
                return;
        }
        bool state = false;
        if (PlayerPrefs.HasKey(pref_name))
        {
            state = (PlayerPrefs.GetInt(pref_name) == 1) ? true : false;
        } else {
            state = true;
        }

        toggle.ToggleDown = !state;
        toggle.UpdateToggleIcon();
    }
}
