// Stand-in for the MoPub SDK base types that src's MoPub and MoPubStaticNativeAd build on (no network: an SDK name only).
public class MoPubBase
{
	public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }
}

public class MoPubAndroid : MoPubBase
{
	public static string GetSdkName() { return "stand-in+unity"; }
}

public abstract class AbstractNativeAd
{
}
