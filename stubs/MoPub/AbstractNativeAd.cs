// Stand-in for the MoPub Unity SDK (AbstractNativeAd): the base of src/MoPubStaticNativeAd.cs, nothing more.
public abstract class AbstractNativeAd
{
}
