/*
 * Fetches the gem packs on sale. The answer's "list" array becomes CoinPackData objects, with keys
 * such as sku_id and coin_amount.
 */
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.Data;

namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    public class GetCoinPackRequest : BaseRequest
    {
        public OnGetCoinPackRequestHandler OnGetCoinPackRequestComplete;

        public void SendRequest()
        {
            Post(Setting.paymentGetCoinPackPath, r => Read<CoinPackData[]>(r, "list"), v => OnGetCoinPackRequestComplete(v));
        }
    }
}
