// Stands in for the GameAnalytics Unity SDK: logs each design event.
namespace GameAnalyticsSDK
{
	public class GameAnalytics
	{
		public static void NewDesignEvent(string eventName)
		{
			UnityEngine.Debug.Log("GameAnalytics design event: " + eventName);
		}
	}
}
