// Stands in for Stan's Android Native / iOS Native push-token results and billing template: plain holders.
public class GP_GCM_RegistrationResult
{
	public bool isSuccess { get; private set; }
	public string RegistrationDeviceId { get; private set; }
}

public class IOSNotificationDeviceToken
{
	public string tokenString { get; private set; }
}

public class GooglePurchaseTemplate { }
