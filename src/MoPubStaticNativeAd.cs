/// <summary>
/// Subclass of AbstractNativeAd that declares no members of its own.
/// </summary>
public class MoPubStaticNativeAd : AbstractNativeAd
{
}
