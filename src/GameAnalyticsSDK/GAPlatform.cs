/*
 * Platforms for analytics, where None is 0; the sign-up list drops None, so its iOS is 0 rather
 * than 1.
 */
namespace GameAnalyticsSDK
{
	public enum GAPlatform
	{
		None,
		iOS,
		Android
	}

	public enum GAPlatformSignUp
	{
		iOS,
		Android
	}
}
