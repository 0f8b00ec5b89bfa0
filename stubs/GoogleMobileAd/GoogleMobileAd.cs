// Stands in for Stan's Google Mobile Ad (AdMob interstitials): an ad loads on the next frame and, when shown, closes on the next frame.
using System;
using UnityEngine;
using UnityEngine.StandIn;

public static class GoogleMobileAd
{
	private static string _unitId;

	public static event Action OnInterstitialLoaded = delegate { };
	public static event Action OnInterstitialFailedLoading = delegate { };
	public static event Action OnInterstitialClosed = delegate { };

	public static bool IsInterstitialReady { get; private set; }

	public static void SetInterstisialsUnitID(string androidId, string iosId, string wp8Id)
	{
		// Application.platform is Android.
		_unitId = androidId;
	}

	public static void LoadInterstitialAd()
	{
		Engine.NextFrame(() =>
		{
			if (string.IsNullOrEmpty(_unitId))
			{
				OnInterstitialFailedLoading();
				return;
			}
			IsInterstitialReady = true;
			OnInterstitialLoaded();
		});
	}

	public static void ShowInterstitialAd()
	{
		if (!IsInterstitialReady)
		{
			Debug.LogWarning("GoogleMobileAd: no interstitial loaded");
			return;
		}
		IsInterstitialReady = false;
		Debug.Log("GoogleMobileAd: interstitial shown (" + _unitId + ")");
		Engine.NextFrame(() => OnInterstitialClosed());
	}
}
