/*
 * Fetches the packs of one shop item, sent as item_id. The answer's "list" becomes ItemPackData,
 * and an answer without a list reaches OnRequestErrorEvent as a parse error.
 */
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.Data;

namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    public class GetShopItemPackRequest : BaseRequest
    {
        public OnGetShopItemPackRequestHandler OnGetShopItemPackRequestComplete;

        public void SendRequest(int itemId)
        {
            Post(Setting.shopItemPkgListPath, r => Read<ItemPackData[]>(r, "list"), v => OnGetShopItemPackRequestComplete(v),
                "item_id", itemId.ToString());
        }
    }
}
