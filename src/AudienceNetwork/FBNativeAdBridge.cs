/*
 * Declares native ad callback signatures: the public ones take an error text or nothing, and the
 * internal ones add a leading integer id.
 */
using AOT;

namespace AudienceNetwork
{
	// Facebook native ads
	public delegate void FBNativeAdBridgeErrorCallback (string error);
	public delegate void FBNativeAdBridgeCallback ();

	// Facebook native ads
	internal delegate void FBNativeAdBridgeErrorExternalCallback (int uniqueId, string error);
	internal delegate void FBNativeAdBridgeExternalCallback (int uniqueId);
}
