// Stands in for the Unity Ads package (UnityEngine.Advertisements): ready on the next frame, shows finish on the next frame.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static int initFrame = -1;
		internal static void Reset() { initFrame = -1; }
		public static void Initialize(string gameId, bool testMode)
		{
			if (initFrame < 0) initFrame = Time.frameCount;
		}
		public static bool IsReady(string placementId) => initFrame >= 0 && Time.frameCount > initFrame;
		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Advertisement.Show " + placementId);
			var result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			if (options != null && options.resultCallback != null)
				Engine.NextFrame(() => options.resultCallback(result));
		}
	}
}
