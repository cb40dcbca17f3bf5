/*
 * Declares rewarded video callback signatures: the public ones take an error text or nothing, and
 * the internal ones put an integer id before those arguments.
 */
using AOT;

namespace AudienceNetwork
{
	// Facebook rewarded video
	public delegate void FBRewardedVideoAdBridgeErrorCallback (string error);
	public delegate void FBRewardedVideoAdBridgeCallback ();

	// Facebook rewarded videos
	internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback (int uniqueId, string error);
	internal delegate void FBRewardedVideoAdBridgeExternalCallback (int uniqueId);
}
