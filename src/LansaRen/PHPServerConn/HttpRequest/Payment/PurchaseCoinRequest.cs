using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    /// <summary>
    /// Opens a payment on the server; its token goes to the store as the developer payload.
    /// </summary>
    public class PurchaseCoinRequest : BaseRequest
    {
        public OnPurchaseCoinRequestHandler OnGetCoinPackRequestComplete;

        public void SendRequest(string sku)
        {
            Post(Setting.paymentCreateTransactionPath, r => (Read<string>(r, "sku_id"), Read<string>(r, "token")),
                v => OnGetCoinPackRequestComplete(v.Item1, v.Item2), "sku_id", sku);
        }
    }
}
