/*
 * Native ad kinds; CustomTemplate is the only member and the default zero.
 */
namespace GoogleMobileAds.Api
{
    public enum NativeAdType
    {
	CustomTemplate
    }
}
