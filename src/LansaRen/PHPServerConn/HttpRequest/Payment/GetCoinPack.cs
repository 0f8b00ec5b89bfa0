/*
 * Callback that gets the coin packs as an array.
 */
using LansaRen.PHPServerConn.Data;

namespace LansaRen.PHPServerConn.HttpRequest.Payment
{
    public delegate void OnGetCoinPackRequestHandler(CoinPackData[] dataList);
}
