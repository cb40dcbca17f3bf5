/*
 * Declares the ad settings operations: test devices, URL prefix, child-directed flag and bidder
 * token.
 */
namespace AudienceNetwork
{
	internal interface IAdSettingsBridge
	{
		void addTestDevice (string deviceID);

		void setUrlPrefix (string urlPrefix);

		void setIsChildDirected (bool childDirected);

		string getBidderToken ();
	}
}
