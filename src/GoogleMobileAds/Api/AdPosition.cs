/*
 * Seven placement anchors for an ad: edges, corners and center.
 */
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
	Top,
	Bottom,
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight,
	Center
    }
}
