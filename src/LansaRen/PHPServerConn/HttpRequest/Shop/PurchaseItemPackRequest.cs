using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Shop
{
    /// <summary>
    /// Buys an item pack with gems; the answer is the gems left.
    /// </summary>
    public class PurchaseItemPackRequest : BaseRequest
    {
        public OnPurchaseItemPackRequestHandler OnGetitemPackRequestComplete;

        public void SendRequest(int itemPackId)
        {
            Post(Setting.shopPurchaseItemPkgPath, r => Read<int>(r, "user_coin"), v => OnGetitemPackRequestComplete(v),
                "item_pkg_id", itemPackId.ToString());
        }
    }
}
