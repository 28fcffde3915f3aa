// Stand-in for small native plug-ins (AppsFlyer, NativeShare, AndroidRuntimePermissions): they print what they would do; permissions are granted.
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key) { Debug.Log("[AppsFlyer] setAppsFlyerKey"); }
}

public class NativeShare
{
	string file, subject, text;

	public NativeShare AddFile(string filePath, string mime = null) { file = filePath; return this; }

	public NativeShare SetSubject(string subject) { this.subject = subject; return this; }

	public NativeShare SetText(string text) { this.text = text; return this; }

	public void Share() { Debug.Log("[Share] file=" + file + " subject=" + subject + " text=" + text); }
}

public static class AndroidRuntimePermissions
{
	public enum Permission { Granted }

	/// <summary>
	/// Always returns Granted without asking; the real plug-in prompts the user and can report
	/// denial.
	/// </summary>
	public static Permission RequestPermission(string permission)
	{
		Debug.Log("[Permissions] " + permission + " granted");
		return Permission.Granted;
	}
}
