// Stands in for the OneSignal push SDK (1.x API): keeps the handler and the subscription, and logs.
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	private static NotificationReceived _notificationReceived;

	public static bool Subscribed { get; private set; } = true;

	public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
	{
		_notificationReceived = inNotificationDelegate;
		Debug.Log("OneSignal: init " + appId);
	}

	public static void SetSubscription(bool enable)
	{
		Subscribed = enable;
		Debug.Log("OneSignal: subscription " + (enable ? "on" : "off"));
	}
}
