/*
 * Shows the application version in the text field, set once on Start: the version, a dash, a fixed
 * number, a dot and the current premium state suffix.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class SetVersionTextUI : MonoBehaviour {

    public Text versionText;

	// Use this for initialization
	void Start () {
        RefreshVersion();
    }

    void RefreshVersion()
    {

        StringBuilder versionBuilder = new StringBuilder(Application.version);
        versionBuilder.Append("-");
        versionBuilder.Append(22);
        versionBuilder.Append(".");
        versionBuilder.Append(PremiumStatus.GetCurrentStateSuffix());

        versionText.text = versionBuilder.ToString();

    }

}
