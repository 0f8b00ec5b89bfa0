/*
 * Sends a store purchase's data and signature for the server to check. The answer's current_coin
 * count goes to the handler, and any failure goes to OnRequestErrorEvent.
 */
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    public class ValidatePaymentRequest : BaseRequest
    {
        public OnValidatePaymentRequestHandler OnGetCoinPackRequestComplete;

        public void SendRequest(string purchaseData, string signature)
        {
            Post(Setting.paymentValidatePath, r => Read<int>(r, "current_coin"), v => OnGetCoinPackRequestComplete(v),
                "purchase_data", purchaseData, "signature", signature);
        }
    }
}
