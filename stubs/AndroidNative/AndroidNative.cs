// Stands in for Stan's Android Native / iOS Native push-token results and billing template: plain holders.
public class GP_GCM_RegistrationResult
{
	public bool isSuccess { get; private set; }
	public string RegistrationDeviceId { get; private set; }

	public GP_GCM_RegistrationResult(string registrationDeviceId)
	{
		isSuccess = !string.IsNullOrEmpty(registrationDeviceId);
		RegistrationDeviceId = registrationDeviceId;
	}
}

public class IOSNotificationDeviceToken
{
	public string tokenString { get; private set; }

	public IOSNotificationDeviceToken(string token) { tokenString = token; }
}

public class GooglePurchaseTemplate { }
