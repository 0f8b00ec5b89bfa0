/*
 * Registers the push token, always with Android's device type number. The answer's body is
 * ignored, so any answer without a nonzero error calls the handler.
 */
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Notification
{
    public class PushNotifRegRequest : BaseRequest
    {
        public OnCompleteHandler OnNotifRegRequestComplete;

        public void SendRequest(string deviceToken)
        {
            Post(Setting.pushNotifReg, r => true, v => OnNotifRegRequestComplete(),
                "token", deviceToken, "device_type", ((int)DeviceType.Android).ToString());
        }
    }

    public class PushNotifUnregRequest : BaseRequest
    {
    }
}
