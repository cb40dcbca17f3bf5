/*
 * Declares interstitial callback signatures: the public ones take an error text or nothing, and
 * the internal ones also take a leading integer id.
 */
using AOT;

namespace AudienceNetwork
{
	// Facebook interstitials
	public delegate void FBInterstitialAdBridgeErrorCallback (string error);
	public delegate void FBInterstitialAdBridgeCallback ();

	// facebook interstitials
	internal delegate void FBInterstitialAdBridgeErrorExternalCallback (int uniqueId, string error);
	internal delegate void FBInterstitialAdBridgeExternalCallback (int uniqueId);
}
