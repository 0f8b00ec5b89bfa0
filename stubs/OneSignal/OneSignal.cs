// Stands in for the OneSignal push SDK (1.x API): keeps the handler and the subscription (on the device, as the SDK does), and logs.
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	private static NotificationReceived _notificationReceived;

	public static bool Subscribed { get { return PlayerPrefs.GetInt("OneSignal.Subscription", 1) == 1; } }

	public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
	{
		_notificationReceived = inNotificationDelegate;
		Debug.Log("OneSignal: init " + appId);
	}

	public static void SetSubscription(bool enable)
	{
		PlayerPrefs.SetInt("OneSignal.Subscription", enable ? 1 : 0);
		PlayerPrefs.Save();
		Debug.Log("OneSignal: subscription " + (enable ? "on" : "off"));
	}
}
