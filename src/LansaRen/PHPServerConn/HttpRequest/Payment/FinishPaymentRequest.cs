using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    /// <summary>
    /// The server credits the gems here, once per purchase.
    /// </summary>
    public class FinishPaymentRequest : BaseRequest
    {
        public OnFinishPaymentRequestHandler OnGetCoinPackRequestComplete;

        public void SendRequest(string purchaseData, string signature)
        {
            Post(Setting.paymentFinishPath, r => Read<int>(r, "current_coin"), v => OnGetCoinPackRequestComplete(v),
                "purchase_data", purchaseData, "signature", signature);
        }
    }
}
