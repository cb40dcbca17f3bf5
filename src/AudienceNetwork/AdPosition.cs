/*
 * Names the three places a banner can sit: custom, top or bottom.
 */
namespace AudienceNetwork
{
	public enum AdPosition
	{
		CUSTOM,
		TOP,
		BOTTOM
	}
}
