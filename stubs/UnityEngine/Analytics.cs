// Stands in for the Unity Analytics plug-in (UnityEngine.Cloud.Analytics): logs each event.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class UnityAnalytics
	{
		public static AnalyticsResult StartSDK(string projectId)
		{
			Debug.Log("UnityAnalytics.StartSDK " + projectId);
			return AnalyticsResult.Ok;
		}
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("UnityAnalytics.CustomEvent " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
			// Only logged and always Ok; the real plug-in sends the event off.
			return AnalyticsResult.Ok;
		}
	}
}
