/*
 * Callback that gets the shop item packs as an array.
 */
using LansaRen.PHPServerConn.Data;

namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    public delegate void OnGetShopItemPackRequestHandler(ItemPackData[] dataList);
}
