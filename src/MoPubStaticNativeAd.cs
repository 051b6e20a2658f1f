/// <summary>
/// Declares a subclass of AbstractNativeAd that adds no members of its own.
/// </summary>
public class MoPubStaticNativeAd : AbstractNativeAd
{
}
