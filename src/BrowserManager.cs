/*
 * Opens the privacy policy or terms-and-conditions web page through Application.OpenURL.
 */
using UnityEngine;

public static class BrowserManager
{
	public static void OpenPrivacyPolicy()
	{
		Application.OpenURL("http://www.ralnozo.com/privacy/");
	}

	public static void OpenTermsConditions()
	{
		Application.OpenURL("http://www.ralnozo.com/eula/");
	}
}
