/*
 * Declares banner callback signatures; the internal variants add an integer id before the optional
 * error text.
 */
using AOT;

namespace AudienceNetwork
{
	// facebook banners
	public delegate void FBAdViewBridgeErrorCallback (string error);
	public delegate void FBAdViewBridgeCallback ();

	// facebook banners
	internal delegate void FBAdViewBridgeErrorExternalCallback (int uniqueId, string error);
	internal delegate void FBAdViewBridgeExternalCallback (int uniqueId);
}
