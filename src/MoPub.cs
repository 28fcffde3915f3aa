/*
 * Computes the MoPubAndroid SDK name with each "+unity" removed once, then caches it.
 */
using UnityEngine;

public class MoPub : MoPubAndroid
{
    private static string _sdkName;
    public static string SdkName
    {
        get { return _sdkName ?? (_sdkName = MoPubAndroid.GetSdkName().Replace("+unity", string.Empty)); }
    }
}
